/*
 * Records one line of a POS tab's activity log by inserting it into SdPosActivityLog with the tab,
 * the user and the current local time. It is used on its own and also by Tables.CloseTable after a
 * tab is closed.
 */
using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace StandalonePOS
{
    /// <summary>The POS activity log of each tab (SdPosActivityLog).</summary>
    public class ActivityLog
    {
        /// <summary>
        /// Each call opens its own database handle, so the log line is committed on its own and not
        /// inside any caller's work. A null pActivity is stored as an empty string. Any failure
        /// reaches the caller as an Exception whose inner exception holds the cause.
        /// </summary>
        public static void AddPosActivity(string pActivity, int pPosTabID, int pActiveUserID)
        {
            try
            {
                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand("INSERT INTO SdPosActivityLog (PosTabID,UserID,DateCreated,Activity) VALUES (@PosTabID,@UserID,@DateCreated,@Activity)");
                    idb.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    idb.AddParameter("@UserID", DbType.Int32, pActiveUserID, ParameterDirection.Input);
                    idb.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
                    idb.AddParameter("@Activity", DbType.String, pActivity ?? "", ParameterDirection.Input);
                    idb.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not add POS activity", ex);
            }
        }
    }
}
