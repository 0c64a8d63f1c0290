/*
 * Reads recipe data from SdlRecipeProducts, where each line links a recipe product to an
 * ingredient with a quantity, a stored cost and an optional validity window. Each public method
 * opens its own database handler. The two single-value lookups share scalar, which binds a recipe
 * id, a product id and a date. LoadAll works in two passes: first the recipe headers from
 * SdlProducts, then every ingredient line valid at the date, attached to its recipe and summed
 * into that recipe's cost.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// Recipes: a recipe is a product whose ingredients (SdlRecipeProducts, valid from DateFrom to
    /// DateTo) are products, recipes among them, in recipe units (e.g. ml).
    /// </summary>
    public class Recipes
    {
        private const string cValidAt = " AND (DateFrom IS NULL OR DateFrom<=@Date) AND (DateTo IS NULL OR DateTo>=@Date)";

        /// <summary>The ingredients of the recipe valid at pDate.</summary>
        public static List<int> GetRecipeProductIDs(int pRecipeProductID, DateTime pDate)
        {
            List<int> _productIDs = new List<int>();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                // DISTINCT keeps an ingredient once even when several valid lines name it; the ids
                // come back in ascending order.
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
            // SUM adds every valid line for the recipe and product pair, so two lines of 15 each
            // give 30.
            return scalar("SELECT SUM(Quantity) FROM SdlRecipeProducts WHERE RecipeID=@RecipeID AND ProductID=@ProductID" + cValidAt, pRecipeProductID, pProductID, pDate);
        }

        /// <summary>The cost recorded for the ingredient when the recipe line was charged, 0 when none.</summary>
        public static decimal GetChargedRecipeProductTransactionCostPrice(int pRecipeTransactionID, int pProductID)
        {
            // The transaction id goes into scalar's first id slot, which is bound as @RecipeID,
            // the name this query uses.
            return scalar("SELECT CostPrice FROM SxRecipeTransactionCost WHERE TransactionID=@RecipeID AND ProductID=@ProductID", pRecipeTransactionID, pProductID, DateTime.Now);
        }

        /// <summary>
        /// The recipes (active ones only unless IncludeInactive) in name order, each with the
        /// ingredients valid at pDate and their stored costs.
        /// </summary>
        public static List<RecipeStruct> LoadAll(bool IncludeInactive, DateTime pDate)
        {
            List<RecipeStruct> _recipes = new List<RecipeStruct>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // Pass one reads the recipe headers in name order, each with an empty Products
                    // list so that pass two can append to it.
                    database.CreateCommand("SELECT ProductID,Name,ProductTypeID FROM SdlProducts WHERE IsRecipe=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                        (IncludeInactive ? "" : " AND IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Name", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _recipes.Add(new RecipeStruct { RecipeID = database.SQLGetId(_reader, 0), Name = database.SQLGetString(_reader, 1), ProductTypeID = database.SQLGetId(_reader, 2), Products = new List<RecipeProductDetails>() });
                    }

                    // Units are the ingredient's stock units: 30 ml of a 750 ml bottle is 0.04.
                    database.CreateCommand("SELECT RP.RecipeID,RP.ProductID,RP.Quantity,RP.CostPrice,P.SalesQuantity FROM SdlRecipeProducts RP JOIN SdlProducts P ON P.ProductID=RP.ProductID WHERE 1=1" + cValidAt + " ORDER BY RP.RecipeID,RP.ProductID", null);
                    // cValidAt is the only parameterized part of this query, so only @Date is
                    // bound.
                    database.AddParameter("@Date", DbType.DateTime, pDate, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            // Lines of recipes that pass one left out, such as inactive ones when
                            // IncludeInactive is false, find no index and are skipped.
                            int _index = _recipes.FindIndex(r => r.RecipeID == database.SQLGetId(_reader, 0));
                            if (_index < 0)
                                continue;
                            RecipeProductDetails _product;
                            _product.ProductId = database.SQLGetId(_reader, 1);
                            _product.Qty = database.SQLGetDecimal(_reader, 2);
                            _product.CostPrice = database.SQLGetDecimal(_reader, 3);
                            decimal _salesQuantity = database.SQLGetDecimal(_reader, 4);
                            // A SalesQuantity of zero or less would divide by zero, so in that
                            // case the quantity is used as the units unchanged.
                            _product.Units = _salesQuantity > 0 ? _product.Qty / _salesQuantity : _product.Qty;
                            RecipeStruct _recipe = _recipes[_index];
                            _recipe.Products.Add(_product);
                            // The recipe cost is the plain sum of the lines' stored CostPrice, not
                            // scaled by Qty or Units: lines costing 10 and 4.5 give 14.5.
                            _recipe.CostPrice += _product.CostPrice;
                            // The changed element is written back so that the list entry holds the
                            // added cost.
                            _recipes[_index] = _recipe;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in either pass ends the load with one wrapped exception; no partial
                // list is returned.
                throw new Exception("Could not load the recipes", e);
            }
            return _recipes;
        }

        /// <summary>
        /// Binds all three parameters whatever the query uses. Returns the first column of the
        /// first row, or 0 when the query returns no row.
        /// </summary>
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
