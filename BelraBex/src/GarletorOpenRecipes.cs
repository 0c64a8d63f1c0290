/*
 * Tracks which recipes are open and by which user in the SsOpenRecipes table, with one row per
 * recipe and user pair. Every method opens its own database handler and builds its SQL text from
 * the integer arguments. Any failure is rethrown as an Exception with a short message and the
 * original as inner exception. RecipeExist is the entry point that combines the removal and
 * insertion helpers; addRecipe checks recipeAlreadyExist first so the same pair is not inserted
 * twice, and GetUserID reports another user who holds the recipe. RemoveUserRecipes and
 * RemoveAllRecipes clear rows for one user or for the whole table.
 */
using DatabaseHandlers.DatabaseInterface;
using System;
using System.Data.Common;

namespace BelraBex
{
    public class GarletorOpenRecipes
    {
        public static bool CheckActiveRecipes()
        {
            try
            {
                // An empty filter counts every row, so this is true as soon as any recipe is open
                // by anyone.
                return SBase.Utils.CountRows("SsOpenRecipes", "") > 0;
            }
            catch (Exception e)
            {
                throw new Exception("Error checking recipes",e); 
            }
        }


        /// <summary>
        /// Returns true only when pUserID is positive and no row was newly inserted for
        /// pActiveUserID; for example, pUserID 5 with pResetToActive false returns true without
        /// touching the table. With pResetToActive, one row of pUserID is deleted and a row for
        /// pActiveUserID is inserted, giving false if that insert succeeded. A non-positive pUserID
        /// always yields false, after the insert has been tried.
        /// </summary>
        public static bool RecipeExist(int pRecipeID, int pUserID,bool pResetToActive,int pActiveUserID)
        {
            if (pRecipeID <= 0)
                return false;

            if (pUserID > 0)
            {
                if (pResetToActive)
                {
                    RemoveRecipe(pRecipeID, pUserID);
                    if (addRecipe(pRecipeID, pActiveUserID))
                        return false;
                }
            }
            else if (addRecipe(pRecipeID, pActiveUserID))
                return false;

            return (pUserID > 0);
        }

        public static int GetUserID(int pRecipeID,int pActiveUserID)
        {
            // Stays -1 when no other user has the recipe open.
            int _id = -1;
            try
            {
                string _sql;
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    _sql = "SELECT UserID FROM SsOpenRecipes";
                    _sql += " WHERE UserID!=" + pActiveUserID.ToString() + " AND RecipeID=" + pRecipeID.ToString();
                    database.CreateCommand(_sql, null);
                    using (DbDataReader reader = database.ExecuteReader())
                    {
                        // If several other users hold the recipe, the value from the last row read
                        // wins.
                        while (reader.Read())
                        {
                            _id = database.SQLGetId(reader, 0);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load user details", e);
            }

            return _id;
        }

        private static bool addRecipe(int pRecipeID,int pActiveUserID)
        {
            // Returns false without inserting when the pair already exists, so a repeated call for
            // the same recipe and user still leaves one row.
            if (recipeAlreadyExist(pRecipeID,pActiveUserID))
                return false;

            bool _saved = false;
            if (pRecipeID <= 0)
                return false;
            try
            {
                // The next sequence value is drawn while the statement is built, before the insert
                // runs.
                string _sql = "INSERT INTO SsOpenRecipes (OpenRecipeID,RecipeID,UserID) VALUES (" + GarletorSequence.GetNextValue("SsOpenRecipes").ToString() + "," + SBase.Utils.SQLSetIdStr(pRecipeID) + "," + SBase.Utils.SQLSetIdStr(pActiveUserID)+ ")";
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    // True only when exactly one row was inserted.
                    _saved = (database.ExecuteNonQuery() == 1);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not add recipe", e);
            }
            return _saved;
        }

        public static bool recipeAlreadyExist(int pRecipeID,int pActiveUserID)
        {
           return (SBase.Utils.CountRows("SsOpenRecipes", "WHERE RecipeID=" + pRecipeID.ToString() + " AND UserID = "+pActiveUserID.ToString())>0);
        }

 
        public static void RemoveRecipe(int pRecipeID,int pUserID)
        {
            if (pRecipeID > 0)
            {
                try
                {
                    // TOP(1) removes at most one matching row, so a duplicate pair would leave one
                    // row behind.
                    string _sql = "DELETE TOP(1) FROM SsOpenRecipes WHERE RecipeID=" + SBase.Utils.SQLSetIdParm(pRecipeID) + " AND UserID=" + SBase.Utils.SQLSetIdParm(pUserID);
                    using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                    {
                        database.CreateCommand(_sql, null);
                        database.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Could not remove recipe", e);
                }
            }
        }

        public static void RemoveUserRecipes(int pActiveUserID)
        {
            try
            {
                string _sql = "DELETE FROM SsOpenRecipes WHERE UserID=" + SBase.Utils.SQLSetIdParm(pActiveUserID);
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    database.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not remove user recipes", e);
            }
        }

        public static void RemoveAllRecipes()
        {
            try
            {
                string _sql = "DELETE FROM SsOpenRecipes";
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    database.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not remove recipes", e);
            }
        }
    }
}
