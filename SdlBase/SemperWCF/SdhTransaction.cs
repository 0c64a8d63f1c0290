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

        public int ProductID { get; set; }
        public DateTime DateEffective { get; set; }
        public decimal Amount { get; set; }
    }
}
