using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A rate name and the products priced under it.</summary>
    public class SdhRateName
    {
        public int RateNameID { get; set; }
        public List<int> ProductIDs { get; set; } = new List<int>();
    }
}
