namespace BelraBex
{
    /// <summary>A payment type (SdlPaymentTypes): cash, card, voucher ...</summary>
    public partial class SdlPaymentType
    {
        public int PaymentTypeID { get; set; }
        public string Description { get; set; }
    }
}
