using System.Collections.Generic;
using System.Data;

namespace BelraBex.Structs
{
    /// <summary>A named, typed parameter of a query.</summary>
    public struct DBParam
    {
        public string Name;
        public DbType DBType;
        public object Value;
    }

    /// <summary>A recipe (its ProductID is RecipeID) with the ingredients valid at a date.</summary>
    public struct RecipeStruct
    {
        public int RecipeID;
        public string Name;
        public int ProductTypeID;
        /// <summary>The sum of the ingredients' costs.</summary>
        public decimal CostPrice;
        public List<RecipeProductDetails> Products { get; set; }
    }

    /// <summary>
    /// An ingredient of a recipe: Qty in recipe units (ml, mg or units), Units the stock units
    /// that makes (Qty over the product's SalesQuantity) and CostPrice the cost of those units.
    /// </summary>
    public struct RecipeProductDetails
    {
        public int ProductId;
        public decimal Qty;
        public decimal Units;
        public decimal CostPrice;
    }

    /// <summary>Which date of a reservation a period selects: the first flag set applies.</summary>
    public struct ReservationByStruct
    {
        public bool Arrival;
        public bool ArrivalAndStayOver;
        public bool Departure;
        public bool Capture;
    }
}
