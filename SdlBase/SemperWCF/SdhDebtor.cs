using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A debtor (an account or a reservation) with its invoices, payments, expenses, allocations and paid commissions, for statements.</summary>
    public class SdhDebtor
    {
        public int AccountID { get; set; }
        public int ReservationID { get; set; }
        public List<Structs.DebtorInvoice> DebtorInvoices { get; set; }
        public List<Structs.DebtorTrans> DebtorPayments { get; set; }
        public List<Structs.DebtorTrans> DebtorExpenses { get; set; }
        /// <summary>Which payment or expense (mTransactionID) goes to which invoice (mInvoiceID), and how much.</summary>
        public List<Structs.DebtorTrans> PaymentAllocations { get; set; }
        public List<Structs.DebtorCommTrans> DebtorCommisionsPaid { get; set; }
    }
}
