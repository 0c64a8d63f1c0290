using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A product: something sold, bought, counted in stock or a room.</summary>
    public class SdhProduct
    {
        public int ProductID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ProductTypeID { get; set; }
        public int SubCategoryID { get; set; }
        public bool IsActive { get; set; }
        /// <summary>A room, charged per night.</summary>
        public bool IsAccommodation { get; set; }
        public bool IsStockItem { get; set; }
        public bool IsRecipe { get; set; }
        public bool IsBulkProduct { get; set; }
        public bool IsSmallProduct { get; set; }
        public bool NeverSold { get; set; }
        public bool NeverIssued { get; set; }
        public bool CanBePurchased { get; set; }
        public decimal Price { get; set; }
        public decimal CostPrice { get; set; }
        public decimal ReOrderLevel { get; set; }
        /// <summary>An Enums.MeasurementTypes value; MeasurementID is its ProductVolume or ProductWeight.</summary>
        public int MeasurementTypeID { get; set; }
        public int MeasurementID { get; set; }
        /// <summary>One unit in stored units: millilitres for volumes, milligrams for weights.</summary>
        public int SalesQuantity { get; set; }
        public string BarCode { get; set; }
    }
}
