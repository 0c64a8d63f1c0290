namespace BelraBex
{
    public partial class SdhProduct
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdhProduct), "SdlProducts", false, "ProductID", "Name", "Description", "ProductTypeID",
            "SubCategoryID", "IsRecipe", "IsStockItem", "IsSmallProduct", "IsBulkProduct", "SalesQuantity", "MeasurementTypeID", "MeasurementID", "CostPrice",
            "MasterProductID", "IsTaxable", "IsActive", "Price", "NeverSold", "CanBePurchased", "NeverIssued", "ReOrderLevel", "BarCode",
            "(SELECT COUNT(*) FROM SdTransactions T WHERE T.ProductID=SdlProducts.ProductID)>0=TransExist",
            "(SELECT COUNT(*) FROM SdlGoodsReceivedLines G WHERE G.ProductID=SdlProducts.ProductID)>0=Purchased");

        public int SubCategoryID { get; set; }
        /// <summary>The volume (ProductVolume) or weight (ProductWeight) one stock unit holds.</summary>
        public int MeasurementID { get; set; }
        /// <summary>The last purchase price (a small product without a master costs this).</summary>
        public decimal CostPrice { get; set; }
        /// <summary>Of a small product: the product it is a share of, e.g. the bottle of a tot.</summary>
        public int MasterProductID { get; set; }
        public bool IsTaxable { get; set; }
        public bool IsActive { get; set; } = true;
        /// <summary>The selling price.</summary>
        public decimal Price { get; set; }
        public bool NeverSold { get; set; }
        public bool CanBePurchased { get; set; }
        /// <summary>Never issued from stock to a sales department.</summary>
        public bool NeverIssued { get; set; } = true;
        public decimal ReOrderLevel { get; set; }
        public string BarCode { get; set; }
        /// <summary>The product has been sold (transactions carry it).</summary>
        public bool TransExist { get; set; }
        /// <summary>The product has been received from a supplier.</summary>
        public bool Purchased { get; set; }

        /// <summary>Saves the product, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }
    }
}
