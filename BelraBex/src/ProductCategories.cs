using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A product category (SdlProductTypes) of a venue.</summary>
    public class SdhProductType
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdhProductType), "SdlProductTypes", false, "ProductTypeID", "Name", "Description", "VenueID", "IsActive");

        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int VenueID { get; set; }
        public bool IsActive { get; set; } = true;

        /// <summary>Saves the category, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }
    }

    public class SdhProductTypes
    {
        public static List<SdhProductType> LoadAll()
        {
            return SdhProductType.mRow.LoadAll<SdhProductType>("ORDER BY Name");
        }
    }

    /// <summary>A sub-category (SdlSubCategories) of a product category.</summary>
    public class SubCategory
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SubCategory), "SdlSubCategories", false, "SubCategoryID", "ProductTypeID", "Name", "Description", "IsActive");

        public int SubCategoryID { get; set; }
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; } = true;

        /// <summary>A new sub-category: it has no ID (-1) until it is saved.</summary>
        public SubCategory()
        {
            SubCategoryID = -1;
        }

        /// <summary>Saves the sub-category, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }
    }

    public class SubCategories
    {
        public static List<SubCategory> LoadAll()
        {
            return SubCategory.mRow.LoadAll<SubCategory>("ORDER BY Name");
        }
    }

    /// <summary>A volume a product is sold in (SdlProductVolumes), e.g. "750 ml".</summary>
    public class ProductVolume
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(ProductVolume), "SdlProductVolumes", false, "VolumeID", "Name", "AmountInML");

        public int VolumeID { get; set; }
        public string Name { get; set; }
        public int AmountInML { get; set; }
    }

    /// <summary>A weight a product is sold in (SdlProductWeights), e.g. "500 g".</summary>
    public class ProductWeight
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(ProductWeight), "SdlProductWeights", false, "WeightID", "Name", "AmountInMG");

        public int WeightID { get; set; }
        public string Name { get; set; }
        public int AmountInMG { get; set; }
    }
}
