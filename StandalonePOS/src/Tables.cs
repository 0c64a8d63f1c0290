/*
 * Reads a POS tab's balance and closes tabs. The balance is summed in SQL over the tab's
 * transactions that have not been cancelled. Closing updates SdPosTabs first. Only if a row
 * changed does it mark the in-memory SdhPosTab as closed and then write the log line through
 * ActivityLog. The database update is done and its handle released before the log line is written,
 * so the two writes use separate handles.
 */
using System;
using System.Data;
using System.Data.Common;
using BelraBex;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace StandalonePOS
{
    /// <summary>POS tables (tabs): their balance and closing them.</summary>
    public class Tables
    {
        /// <summary>The sum of the tab's live lines as stored in the database.</summary>
        public static decimal GetTabBalanceFromDatabase(int pPosTabID)
        {
            try
            {
                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    // Lines pointing to a cancelling transaction through Cancel_TransactionID are
                    // left out. For example, charges of 14 and 5 where the 5 was cancelled give
                    // 14.
                    idb.CreateCommand("SELECT SUM(Amount) FROM SdTransactions WHERE PosTabID=@PosTabID AND Cancel_TransactionID IS NULL");
                    idb.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    using (DbDataReader dr = idb.ExecuteReader())
                    {
                        // A SUM query returns one row, so the value normally comes from
                        // SQLGetDecimal. The 0 is used only when no row is read.
                        return dr.Read() ? idb.SQLGetDecimal(dr, 0) : 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get the tab balance", ex);
            }
        }

        /// <summary>Closes the tab and writes pLogMessage to its activity log.</summary>
        public static bool CloseTable(SdhPosTab pPosTab, int pActiveUserID, string pLogMessage)
        {
            try
            {
                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand("UPDATE SdPosTabs SET IsClosed=@IsClosed,DateClosed=@DateClosed WHERE PosTabID=@PosTabID");
                    idb.AddParameter("@IsClosed", DbType.Boolean, true, ParameterDirection.Input);
                    idb.AddParameter("@DateClosed", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    idb.AddParameter("@PosTabID", DbType.Int32, pPosTab.PosTabID, ParameterDirection.Input);
                    // Zero rows updated means no tab has this PosTabID. Then false is returned,
                    // and pPosTab and the activity log are left unchanged.
                    if (idb.ExecuteNonQuery() <= 0)
                        return false;
                }
                // Runs after the database update succeeds. If the logging that follows throws, the
                // tab is already closed both in the database and on pPosTab, yet the caller gets
                // "Could not close the table".
                pPosTab.Closed = true;
                ActivityLog.AddPosActivity(pLogMessage, pPosTab.PosTabID, pActiveUserID);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not close the table", ex);
            }
        }
    }
}
