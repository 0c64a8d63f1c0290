using System;

namespace SdlBase.SemperWCF.Structs
{
    /// <summary>A payment, expense or allocation on a debtor's statement.</summary>
    public struct DebtorTrans
    {
        public int mTransactionID;
        /// <summary>For an allocation: the invoice it goes to.</summary>
        public int mInvoiceID;
        public DateTime mDate;
        public string mDescription;
        public decimal mAmount;
        /// <summary>For an expense: its credit note has been paid out.</summary>
        public bool mCreditNotePaid;
    }
}
