/*
 * Saves one stock-loss row. Save takes the next SdStockLoss value from GarletorSequence as the
 * key, opens a handler from DatabaseHandler, builds a parameterised insert and runs it outside any
 * transaction. Any failure, including one in the sequence call, reaches the caller as a single
 * wrapping exception that holds the cause.
 */
using System;
using System.Data;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>Stock lost (wasted, not returned to stock) through a POS line (SdStockLoss).</summary>
    public class StockLoss
    {
        public static bool Save(int pTransactionID, int pProductID, int pStorageAreaID, int pSalesDepartmentID, int pPosTabID, decimal pQty, string pReason)
        {
            try
            {
                // The key is taken before the connection is opened, so the sequence call still
                // happens when the insert later fails.
                int _stockLossID = GarletorSequence.GetNextValue("SdStockLoss");
                // The using block disposes the handler on every path, including when the insert
                // throws.
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("INSERT INTO SdStockLoss (StockLossID,TransactionID,ProductID,StorageAreaID,SalesDepartmentID,PosTabID,Quantity,Reason,DateCreated) " +
                        "VALUES (@StockLossID,@TransactionID,@ProductID,@StorageAreaID,@SalesDepartmentID,@PosTabID,@Qty,@Reason,@DateCreated)", null);
                    database.AddParameter("@StockLossID", DbType.Int32, _stockLossID, ParameterDirection.Input);
                    database.AddParameter("@TransactionID", DbType.Int32, pTransactionID, ParameterDirection.Input);
                    database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                    // Storage area, sales department and tab ids of zero or below are stored as
                    // NULL, while transaction and product ids are stored exactly as given.
                    database.AddParameter("@StorageAreaID", DbType.Int32, pStorageAreaID > 0 ? (object)pStorageAreaID : DBNull.Value, ParameterDirection.Input);
                    database.AddParameter("@SalesDepartmentID", DbType.Int32, pSalesDepartmentID > 0 ? (object)pSalesDepartmentID : DBNull.Value, ParameterDirection.Input);
                    database.AddParameter("@PosTabID", DbType.Int32, pPosTabID > 0 ? (object)pPosTabID : DBNull.Value, ParameterDirection.Input);
                    database.AddParameter("@Qty", DbType.Decimal, pQty, ParameterDirection.Input);
                    // A null reason is stored as an empty string.
                    database.AddParameter("@Reason", DbType.String, pReason ?? "", ParameterDirection.Input);
                    database.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    // Returns true when at least one row was inserted.
                    return database.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not save the stock loss", e);
            }
        }
    }
}
