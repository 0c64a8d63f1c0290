using System;

namespace SdlBase.SemperWCF.Structs
{
    /// <summary>An invoice on a debtor's statement.</summary>
    public struct DebtorInvoice
    {
        public int mInvoiceID;
        public DateTime mDate;
        public string mDescription;
        public string mVoucher;
        public decimal mTotal;
        /// <summary>What is still owed on the invoice.</summary>
        public decimal balance;
    }
}
