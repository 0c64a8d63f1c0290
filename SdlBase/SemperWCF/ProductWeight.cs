using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A weight a product is measured in.</summary>
    public class ProductWeight
    {
        public int WeightID { get; set; }
        public string Name { get; set; }
        public int AmountInMG { get; set; }
    }
}
