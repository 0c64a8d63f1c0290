using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>The reservation's live payments, in the order they were made.</summary>
        public static List<SdhTransaction> getAllPaymentTransaction(SdhReservation pReservation)
        {
            return new SdhTransaction().LoadTransactions("WHERE ReservationID=" + SBase.Utils.SQLSetIdStr(pReservation.ReservationID) + " AND PaymentTypeID IS NOT NULL AND Cancel_TransactionID IS NULL ORDER BY DateCreated,TransactionID", 0, null);
        }
    }
}
