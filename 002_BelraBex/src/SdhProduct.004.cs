namespace BelraBex
{
    public partial class SdhProduct
    {
        /// <summary>The last purchase price (a small product without a master costs this).</summary>
        public decimal CostPrice { get; set; }
        /// <summary>Of a small product: the product it is a share of, e.g. the bottle of a tot.</summary>
        public int MasterProductID { get; set; }
        public bool IsTaxable { get; set; }
        public bool IsActive { get; set; }
    }
}
