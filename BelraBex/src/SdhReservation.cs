using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// A reservation (SdReservations) of a room (ProductID) for its main contact, with the other
    /// guests on it (SxReservationContacts, in the order they were added).
    /// </summary>
    public class SdhReservation
    {
        private static readonly SdlColumns mRow = new SdlColumns(typeof(SdhReservation), "SdReservations", false, "ReservationID", "IsActive", "VenueID",
            "ContactID", "ProductID", "ReservationStatusID", "DateArrival", "DateDepart=DateDeparture", "DateCreated", "Remarks", "Adults", "Child1", "Child2",
            "Child3", "OtherAccID", "BookedByContactID", "RateNameID", "AccommodationTotal", "AgentID", "PaymentContactID", "ReferalID", "MarketCatID",
            "UserText1", "ReservationText3ID", "UserText3", "AgentAsked", "IsTempStorage", "CustomRateID", "DepositDateType", "UserID");

        public int ReservationID { get; set; }
        public bool IsActive { get; set; }
        public int VenueID { get; set; }
        /// <summary>The main contact.</summary>
        public int ContactID { get; set; }
        /// <summary>The room.</summary>
        public int ProductID { get; set; }
        public int ReservationStatusID { get; set; }
        public DateTime DateArrival { get; set; }
        public DateTime DateDeparture { get; set; }
        public DateTime DateCreated { get; set; }
        public string Remarks { get; set; }
        public short Adults { get; set; }
        public short Child1 { get; set; }
        public short Child2 { get; set; }
        public short Child3 { get; set; }
        /// <summary>The account the reservation was booked by, and its person who booked it.</summary>
        public int OtherAccID { get; set; }
        public int BookedByContactID { get; set; }
        public int RateNameID { get; set; }
        public decimal AccommodationTotal { get; set; }
        /// <summary>The account responsible for payment, and its person.</summary>
        public int AgentID { get; set; }
        public int PaymentContactID { get; set; }
        public int ReferalID { get; set; }
        public int MarketCatID { get; set; }
        public string UserText1 { get; set; }
        public int ReservationText3ID { get; set; }
        public string UserText3 { get; set; }
        /// <summary>Whether the agent was asked (the remote reservation services ask it).</summary>
        public bool AgentAsked { get; set; }
        /// <summary>Set when the room is taken over these dates already: the reservation waits to be moved.</summary>
        public bool IsTempStorage { get; set; }
        /// <summary>The custom rate (SdCustomRates) of a reservation not on a rate name of the venue.</summary>
        public int CustomRateID { get; set; }
        /// <summary>From which date the deposit is due (the venue's setting when the reservation is made).</summary>
        public int DepositDateType { get; set; }
        /// <summary>The user who saved the reservation last.</summary>
        public int UserID { get; set; }
        /// <summary>The guests on the reservation, the main contact among them.</summary>
        public List<GarletorContact> Contacts { get; set; } = new List<GarletorContact>();

        /// <summary>The reservation with the ID and its guests, or a new one (ID -1) for an ID of zero or below.</summary>
        public SdhReservation(int pReservationID)
        {
            ReservationID = -1;
            IsActive = true;
            if (pReservationID <= 0 || !mRow.Load(this, pReservationID))
                return;
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT ContactID FROM SxReservationContacts WHERE ReservationID=@ReservationID ORDER BY ReservationContactID", null);
                database.AddParameter("@ReservationID", DbType.Int32, ReservationID, ParameterDirection.Input);
                List<int> _contactIDs = new List<int>();
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                        _contactIDs.Add(database.SQLGetId(_reader, 0));
                }
                _contactIDs.ForEach(id => Contacts.Add(new GarletorContact(id)));
            }
        }

        /// <summary>Puts the contact on the reservation (once); the first becomes the main contact.</summary>
        public void AddContact(int pContactID)
        {
            if (pContactID <= 0 || Contacts.Exists(c => c.ContactID == pContactID))
                return;
            Contacts.Add(new GarletorContact(pContactID));
            if (ContactID <= 0)
                ContactID = pContactID;
        }

        /// <summary>
        /// Saves the reservation under the user (a new one at the active venue, created now, when
        /// it has no ID yet) with its guests in their order.
        /// </summary>
        public bool Save(int pUserID)
        {
            UserID = pUserID;
            if (ReservationID <= 0)
            {
                VenueID = SdlCache.ActiveVenue.VenueID;
                DateCreated = DateTime.Now;
            }
            return mRow.SaveWithLinks(this, "SxReservationContacts", "ContactID", Contacts.Select(c => c.ContactID));
        }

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
