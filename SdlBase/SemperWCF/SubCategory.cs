/*
 * Holds a sub-category's id, name and description, and the ProductTypeID of the product type it
 * belongs to.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A sub-category of a product type.</summary>
    public class SubCategory
    {
        public int SubCategoryID { get; set; }
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
