namespace BelraBex
{
    /// <summary>A payment type (SdlPaymentTypes): cash, card, voucher ...</summary>
    public class SdlPaymentType
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdlPaymentType), "SdlPaymentTypes", false, "PaymentTypeID", "Description", "IsActive",
            "(SELECT COUNT(*) FROM SdTransactions T WHERE T.PaymentTypeID=SdlPaymentTypes.PaymentTypeID)>0=TransExist");

        public int PaymentTypeID { get; set; }
        public string Description { get; set; }
        public string Name { get { return Description; } set { Description = value; } }
        public bool IsActive { get; set; } = true;
        /// <summary>Transactions are paid with the type.</summary>
        public bool TransExist { get; set; }

        /// <summary>Saves the payment type, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }
    }
}
