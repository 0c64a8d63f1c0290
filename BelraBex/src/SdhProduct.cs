using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>A product (SdlProducts) and its stock on hand per storage area (SdStockOnHand).</summary>
    public class SdhProduct
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdhProduct), "SdlProducts", false, "ProductID", "Name", "Description", "ProductTypeID",
            "SubCategoryID", "IsRecipe", "IsStockItem", "IsSmallProduct", "IsBulkProduct", "SalesQuantity", "MeasurementTypeID", "MeasurementID", "CostPrice",
            "MasterProductID", "IsActive", "Price", "NeverSold", "CanBePurchased", "NeverIssued", "ReOrderLevel", "BarCode",
            "(SELECT COUNT(*) FROM SdTransactions T WHERE T.ProductID=SdlProducts.ProductID)>0=TransExist",
            "(SELECT COUNT(*) FROM SdlGoodsReceivedLines G WHERE G.ProductID=SdlProducts.ProductID)>0=Purchased");

        public int ProductID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ProductTypeID { get; set; }
        public bool IsRecipe { get; set; }
        public bool IsStockItem { get; set; }
        public bool IsSmallProduct { get; set; }
        public bool IsBulkProduct { get; set; }
        /// <summary>The recipe units in one stock unit, e.g. 750 (ml) in a bottle.</summary>
        public decimal SalesQuantity { get; set; }
        /// <summary>1 for a bulk product kept in litres (recipes in ml), 2 in kilograms (recipes in mg).</summary>
        public int MeasurementTypeID { get; set; }
        public int SubCategoryID { get; set; }
        /// <summary>The volume (ProductVolume) or weight (ProductWeight) one stock unit holds.</summary>
        public int MeasurementID { get; set; }
        /// <summary>The last purchase price (a small product without a master costs this).</summary>
        public decimal CostPrice { get; set; }
        /// <summary>Of a small product: the product it is a share of, e.g. the bottle of a tot.</summary>
        public int MasterProductID { get; set; }
        public bool IsActive { get; set; } = true;
        /// <summary>The selling price.</summary>
        public decimal Price { get; set; }
        public bool NeverSold { get; set; }
        public bool CanBePurchased { get; set; }
        /// <summary>Never issued from stock to a sales department.</summary>
        public bool NeverIssued { get; set; } = true;
        public decimal ReOrderLevel { get; set; }
        public string BarCode { get; set; }
        /// <summary>The product has been sold (transactions carry it).</summary>
        public bool TransExist { get; set; }
        /// <summary>The product has been received from a supplier.</summary>
        public bool Purchased { get; set; }

        /// <summary>Saves the product, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }

        /// <summary>
        /// Adds pQty (negative deducts) to the product's stock on hand in the storage area, or sets
        /// it to pQty for a stock take, and records the movement of pMovementQty with its unit cost,
        /// reference, comment and the transaction (or -1) behind it.
        /// </summary>
        public static bool UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQty, decimal pMovementQty, bool pIsStockTake, int pActiveUserID, decimal pCostPrice, string pReference, string pComment, int pTransactionID)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction _trans = database.BeginTransaction();
                    database.CreateCommand("UPDATE SdStockOnHand SET Quantity=" + (pIsStockTake ? "" : "Quantity+") + "@Qty WHERE ProductID=@ProductID AND StorageAreaID=@StorageAreaID", _trans);
                    addStockParameters(database, pProductID, pStorageAreaID, pQty);
                    if (database.ExecuteNonQuery() == 0)
                    {
                        database.CreateCommand("INSERT INTO SdStockOnHand (ProductID,StorageAreaID,Quantity) VALUES (@ProductID,@StorageAreaID,@Qty)", _trans);
                        addStockParameters(database, pProductID, pStorageAreaID, pQty);
                        database.ExecuteNonQuery();
                    }
                    database.CreateCommand("INSERT INTO SdStockMovements (ProductID,StorageAreaID,Quantity,CostPrice,UserID,TransactionID,Reference,Comment,DateCreated) VALUES (@ProductID,@StorageAreaID,@Qty,@CostPrice,@UserID,@TransactionID,@Reference,@Comment,@DateCreated)", _trans);
                    addStockParameters(database, pProductID, pStorageAreaID, pMovementQty);
                    database.AddParameter("@CostPrice", DbType.Decimal, pCostPrice, ParameterDirection.Input);
                    database.AddParameter("@UserID", DbType.Int32, pActiveUserID, ParameterDirection.Input);
                    database.AddParameter("@TransactionID", DbType.Int32, pTransactionID > 0 ? (object)pTransactionID : DBNull.Value, ParameterDirection.Input);
                    database.AddParameter("@Reference", DbType.String, pReference ?? "", ParameterDirection.Input);
                    database.AddParameter("@Comment", DbType.String, pComment ?? "", ParameterDirection.Input);
                    database.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    database.ExecuteNonQuery();
                    _trans.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not update the stock on hand of product " + pProductID.ToString(), e);
            }
        }

        /// <summary>The cost price last recorded for the product, 0 when none.</summary>
        public static decimal GetProductLastPrice(int pProductID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT CostPrice FROM SdlProducts WHERE ProductID=@ProductID", null);
                database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? database.SQLGetDecimal(_reader, 0) : 0m;
                }
            }
        }

        private static void addStockParameters(IDatabase pDatabase, int pProductID, int pStorageAreaID, decimal pQty)
        {
            pDatabase.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
            pDatabase.AddParameter("@StorageAreaID", DbType.Int32, pStorageAreaID, ParameterDirection.Input);
            pDatabase.AddParameter("@Qty", DbType.Decimal, pQty, ParameterDirection.Input);
        }
    }
}
