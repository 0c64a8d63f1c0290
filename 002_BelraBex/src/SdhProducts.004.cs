using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdhProducts
    {
        private const string cSelect = "SELECT ProductID,Name,Description,ProductTypeID,IsRecipe,IsStockItem,IsSmallProduct,IsBulkProduct,SalesQuantity,MeasurementTypeID," +
            "CostPrice,MasterProductID,IsTaxable,IsActive FROM SdlProducts";

        /// <summary>The product as the database holds it now, or null when there is none with the ID.</summary>
        public static SdhProduct GetProduct(int pProductID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(cSelect + " WHERE ProductID=@ProductID", null);
                database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? read(database, _reader) : null;
                }
            }
        }

        private static SdhProduct read(IDatabase pDatabase, DbDataReader pReader)
        {
            return new SdhProduct
            {
                ProductID = pDatabase.SQLGetId(pReader, 0),
                Name = pDatabase.SQLGetString(pReader, 1),
                Description = pDatabase.SQLGetString(pReader, 2),
                ProductTypeID = pDatabase.SQLGetId(pReader, 3),
                IsRecipe = pDatabase.SQLGetBoolean(pReader, 4),
                IsStockItem = pDatabase.SQLGetBoolean(pReader, 5),
                IsSmallProduct = pDatabase.SQLGetBoolean(pReader, 6),
                IsBulkProduct = pDatabase.SQLGetBoolean(pReader, 7),
                SalesQuantity = pDatabase.SQLGetDecimal(pReader, 8),
                MeasurementTypeID = pDatabase.SQLGetId(pReader, 9),
                CostPrice = pDatabase.SQLGetDecimal(pReader, 10),
                MasterProductID = pDatabase.SQLGetId(pReader, 11),
                IsTaxable = pDatabase.SQLGetBoolean(pReader, 12),
                IsActive = pDatabase.SQLGetBoolean(pReader, 13)
            };
        }
    }
}
