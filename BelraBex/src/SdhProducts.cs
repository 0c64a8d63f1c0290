using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public class SdhProducts
    {
        public static List<SdhProduct> LoadAll(bool IncludeInActive)
        {
            try
            {
                return SdhProduct.mRow.LoadAll<SdhProduct>((IncludeInActive ? "" : "WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " ") + "ORDER BY Name");
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the products", e);
            }
        }

        /// <summary>The product as the database holds it now, or null when there is none with the ID.</summary>
        public static SdhProduct GetProduct(int pProductID)
        {
            SdhProduct _product = new SdhProduct();
            return SdhProduct.mRow.Load(_product, pProductID) ? _product : null;
        }

        /// <summary>The ID of the product (a room, say) with the name, -1 when there is none.</summary>
        public static int GetProductID(string pName)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT TOP 1 ProductID FROM SdlProducts WHERE Name=@Name ORDER BY IsActive DESC,ProductID", null);
                database.AddParameter("@Name", DbType.String, pName, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? database.SQLGetId(_reader, 0) : -1;
                }
            }
        }

        /// <summary>The name of the product's category, "" when it has none.</summary>
        public static string GetProductTypeName(int pProductID)
        {
            return SdlCache.GetText("SELECT T.Name FROM SdlProducts P JOIN SdlProductTypes T ON T.ProductTypeID=P.ProductTypeID WHERE P.ProductID=@ID", pProductID);
        }
    }
}
