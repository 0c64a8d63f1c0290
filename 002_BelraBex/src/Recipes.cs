using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// Recipes: a recipe is a product whose ingredients (SdlRecipeProducts, valid from DateFrom to
    /// DateTo) are products, recipes among them, in recipe units (e.g. ml).
    /// </summary>
    public partial class Recipes
    {
        private const string cValidAt = " AND (DateFrom IS NULL OR DateFrom<=@Date) AND (DateTo IS NULL OR DateTo>=@Date)";

        /// <summary>The ingredients of the recipe valid at pDate.</summary>
        public static List<int> GetRecipeProductIDs(int pRecipeProductID, DateTime pDate)
        {
            List<int> _productIDs = new List<int>();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT DISTINCT ProductID FROM SdlRecipeProducts WHERE RecipeID=@RecipeID" + cValidAt + " ORDER BY ProductID", null);
                database.AddParameter("@RecipeID", DbType.Int32, pRecipeProductID, ParameterDirection.Input);
                database.AddParameter("@Date", DbType.DateTime, pDate, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                        _productIDs.Add(database.SQLGetId(_reader, 0));
                }
            }
            return _productIDs;
        }

        /// <summary>The quantity of the product in the recipe at pDate, in recipe units; 0 when it is none of its ingredients.</summary>
        public static decimal GetRecipeProductQty(int pRecipeProductID, int pProductID, DateTime pDate)
        {
            return scalar("SELECT SUM(Quantity) FROM SdlRecipeProducts WHERE RecipeID=@RecipeID AND ProductID=@ProductID" + cValidAt, pRecipeProductID, pProductID, pDate);
        }

        /// <summary>The cost recorded for the ingredient when the recipe line was charged, 0 when none.</summary>
        public static decimal GetChargedRecipeProductTransactionCostPrice(int pRecipeTransactionID, int pProductID)
        {
            return scalar("SELECT CostPrice FROM SxRecipeTransactionCost WHERE TransactionID=@RecipeID AND ProductID=@ProductID", pRecipeTransactionID, pProductID, DateTime.Now);
        }

        private static decimal scalar(string pSQL, int pRecipeID, int pProductID, DateTime pDate)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(pSQL, null);
                database.AddParameter("@RecipeID", DbType.Int32, pRecipeID, ParameterDirection.Input);
                database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                database.AddParameter("@Date", DbType.DateTime, pDate, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? database.SQLGetDecimal(_reader, 0) : 0m;
                }
            }
        }
    }
}
