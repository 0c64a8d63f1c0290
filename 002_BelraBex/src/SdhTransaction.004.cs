using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>The reservation's live payments, in the order they were made.</summary>
        public static List<SdhTransaction> getAllPaymentTransaction(SdhReservation pReservation)
        {
            return new SdhTransaction().LoadTransactions("WHERE ReservationID=" + SBase.Utils.SQLSetIdStr(pReservation.ReservationID) + " AND PaymentTypeID IS NOT NULL AND Cancel_TransactionID IS NULL ORDER BY DateCreated,TransactionID", 0, null);
        }

        /// <summary>
        /// Saves the transaction as a new one of its reservation (and its account, when it has one)
        /// under the user, effective at pDate and keeping the date it was made; pIsPrePaid marks it
        /// as paid before the stay.
        /// </summary>
        public bool SaveResTran(int pUserID, DateTime pDate, bool pIsPrePaid)
        {
            DateTime _created = DateCreated;
            DateEffective = pDate;
            if (!SaveNew(-1, -1, -1, -1, false, pUserID))
                return false;
            DateCreated = _created;
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("UPDATE SdTransactions SET DateCreated=@DateCreated,IsPrePaid=@IsPrePaid WHERE TransactionID=@TransactionID", null);
                database.AddParameter("@DateCreated", DbType.DateTime, DateCreated, ParameterDirection.Input);
                database.AddParameter("@IsPrePaid", DbType.Boolean, pIsPrePaid, ParameterDirection.Input);
                database.AddParameter("@TransactionID", DbType.Int32, TransactionID, ParameterDirection.Input);
                return database.ExecuteNonQuery() > 0;
            }
        }
    }
}
