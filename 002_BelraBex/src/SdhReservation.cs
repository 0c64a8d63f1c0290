using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// Invoices the POS history created after pFrom and up to pTo: the live lines of each POS
        /// tab that are on no reservation or account and on no invoice yet get one invoice per tab.
        /// </summary>
        public static bool InvoiceAllPOSHistory(DateTime pFrom, DateTime pTo, int pUserID)
        {
            return InvoiceTransactions("PosTabID", "PosTabID IS NOT NULL AND ReservationID IS NULL AND AccountID IS NULL AND DateCreated>@From AND DateCreated<=@To", pFrom, pTo, pUserID);
        }

        /// <summary>
        /// Gives the live transactions that pWhere selects and that are on no invoice yet one
        /// invoice for each value of pGroupColumn, with a link for each transaction. pWhere may use
        /// @From and @To.
        /// </summary>
        internal static bool InvoiceTransactions(string pGroupColumn, string pWhere, DateTime pFrom, DateTime pTo, int pUserID)
        {
            string _where = " WHERE Cancel_TransactionID IS NULL AND " + pWhere + " AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ")";
            try
            {
                List<object[]> _groups = new List<object[]>();
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT " + pGroupColumn + ",MAX(DateCreated),MAX(ReservationID),MAX(ContactID) FROM SdTransactions" + _where + " GROUP BY " + pGroupColumn, null);
                    addDates(database, pFrom, pTo);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _groups.Add(new object[] { database.SQLGetId(_reader, 0), database.SQLGetDateTime(_reader, 1), database.SQLGetId(_reader, 2), database.SQLGetId(_reader, 3) });
                    }

                    foreach (object[] _group in _groups)
                    {
                        int _invoiceID = GarletorSequence.GetNextValue("SdInvoices");
                        DbTransaction _trans = database.BeginTransaction();
                        database.CreateCommand("INSERT INTO SdInvoices (InvoiceID,IssueDate,ReservationID,ContactID,IsCancelled,UserID) VALUES (@InvoiceID,@IssueDate,@ReservationID,@ContactID," + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ",@UserID)", _trans);
                        database.AddParameter("@InvoiceID", DbType.Int32, _invoiceID, ParameterDirection.Input);
                        database.AddParameter("@IssueDate", DbType.DateTime, _group[1], ParameterDirection.Input);
                        database.AddParameter("@ReservationID", DbType.Int32, idParameter((int)_group[2]), ParameterDirection.Input);
                        database.AddParameter("@ContactID", DbType.Int32, idParameter((int)_group[3]), ParameterDirection.Input);
                        database.AddParameter("@UserID", DbType.Int32, idParameter(pUserID), ParameterDirection.Input);
                        database.ExecuteNonQuery();
                        database.CreateCommand("INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,IsCancelled,IsAllocated,IsPayment,DateCreated) SELECT @InvoiceID,TransactionID,Amount," + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + "," + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ",CASE WHEN PaymentTypeID IS NULL THEN 0 ELSE 1 END,DateCreated FROM SdTransactions" + _where + " AND " + pGroupColumn + "=@Group", _trans);
                        database.AddParameter("@InvoiceID", DbType.Int32, _invoiceID, ParameterDirection.Input);
                        database.AddParameter("@Group", DbType.Int32, _group[0], ParameterDirection.Input);
                        addDates(database, pFrom, pTo);
                        database.ExecuteNonQuery();
                        _trans.Commit();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Error);
                return false;
            }
        }

        /// <summary>The name of the reservation's guest (its contact in the shared contact database), "" when none.</summary>
        public static string GetGuestName(int pReservationID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT C.Firstname,C.Lastname FROM SdReservations R JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON C.ContactID=R.ContactID WHERE R.ReservationID=@ReservationID", null);
                database.AddParameter("@ReservationID", DbType.Int32, pReservationID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? (database.SQLGetString(_reader, 0) + " " + database.SQLGetString(_reader, 1)).Trim() : "";
                }
            }
        }

        private static object idParameter(int pID)
        {
            return pID > 0 ? (object)pID : DBNull.Value;
        }

        private static void addDates(IDatabase pDatabase, DateTime pFrom, DateTime pTo)
        {
            pDatabase.AddParameter("@From", DbType.DateTime, pFrom, ParameterDirection.Input);
            pDatabase.AddParameter("@To", DbType.DateTime, pTo, ParameterDirection.Input);
        }
    }
}
