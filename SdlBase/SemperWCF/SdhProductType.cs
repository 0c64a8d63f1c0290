using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A product type, the top level of the product tree.</summary>
    public class SdhProductType
    {
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int VenueID { get; set; }
    }
}
