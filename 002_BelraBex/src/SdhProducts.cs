using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public class SdhProducts
    {
        public static List<SdhProduct> LoadAll(bool IncludeInActive)
        {
            List<SdhProduct> _products = new List<SdhProduct>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT ProductID,Name,Description,ProductTypeID,IsRecipe,IsStockItem,IsSmallProduct,IsBulkProduct,SalesQuantity,MeasurementTypeID FROM SdlProducts" +
                        (IncludeInActive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Name", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            _products.Add(new SdhProduct
                            {
                                ProductID = database.SQLGetId(_reader, 0),
                                Name = database.SQLGetString(_reader, 1),
                                Description = database.SQLGetString(_reader, 2),
                                ProductTypeID = database.SQLGetId(_reader, 3),
                                IsRecipe = database.SQLGetBoolean(_reader, 4),
                                IsStockItem = database.SQLGetBoolean(_reader, 5),
                                IsSmallProduct = database.SQLGetBoolean(_reader, 6),
                                IsBulkProduct = database.SQLGetBoolean(_reader, 7),
                                SalesQuantity = database.SQLGetDecimal(_reader, 8),
                                MeasurementTypeID = database.SQLGetId(_reader, 9)
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the products", e);
            }
            return _products;
        }
    }
}
