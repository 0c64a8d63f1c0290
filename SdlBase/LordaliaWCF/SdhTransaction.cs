using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>
    /// A transaction as the transaction layouts read it: a charge (a product or a levy), a payment
    /// or an expense. Payments are stored negative. A row of a package has a PackageID of 0 or more.
    /// </summary>
    public class SdhTransaction : SemperWCF.SdhTransaction
    {
        public int LevyID { get; set; }
        public int PaymentTypeID { get; set; }
        public int ExpenseTypeID { get; set; }
        public DateTime BankDate { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public decimal Tax { get; set; }
        public int PackageID { get; set; } = -1;
        public int RateNameID { get; set; }
    }
}
