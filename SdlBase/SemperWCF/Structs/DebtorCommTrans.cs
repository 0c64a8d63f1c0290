using System;

namespace SdlBase.SemperWCF.Structs
{
    /// <summary>A commission on a debtor's statement.</summary>
    public struct DebtorCommTrans
    {
        public DateTime mDate;
        public string mDescription;
        public decimal mAmount;
        public bool mIsPaid;
        public DateTime mDatePaid;
    }
}
