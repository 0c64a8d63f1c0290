using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A transaction; sTransDispInfo is one line of it as documents show it.</summary>
    public class SdhTransaction
    {
        public struct sTransDispInfo
        {
            public int mProductID;
            public int mLevyID;
            public int mExpenseTypeID;
            public int mPaymentTypeID;
            public int mReservationID;
            /// <summary>The reservation the line was charged to before it moved to a group folio.</summary>
            public int mOriginalReservationID;
            public string mDateEffectiveShort;
            public string mBankDateShort;
            public string mDescription;
            public string mReceipt;
            public int mQuantity;
            public decimal mUnitPrice;
            public decimal mTax;
            public decimal mLevies;
            public decimal mAmount;
            /// <summary>0 or more for a row of a package; -1 otherwise.</summary>
            public int mPackageID;
            public int mRateNameID;
        }

        public int TransactionID { get; set; }
        public int ReservationID { get; set; }
        /// <summary>The reservation it was on before it was transferred; 0 when never moved.</summary>
        public int OriginalReservationID { get; set; }
        public int ContactID { get; set; }
        public int ProductID { get; set; }
        public DateTime DateEffective { get; set; }
        public decimal Amount { get; set; }
        /// <summary>A night's charge for the room.</summary>
        public bool IsAccommodation { get; set; }
        public int InvoiceID { get; set; }
        public bool IsClosed { get; set; }
        /// <summary>Exported to the accounting package.</summary>
        public bool IsPosted { get; set; }
        /// <summary>For a charge kept on the same credit card: the transaction that holds the card.</summary>
        public int RetainCreditTransactionID { get; set; }
        public bool IsCancelled { get; set; }
        public int CancelUserID { get; set; }
    }
}
