using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A rate name; a package rate has details that documents print (as HTML).</summary>
    public class SdhRateName : SemperWCF.SdhRateName
    {
        public bool IsPackage { get; set; }
        public string PackageDetails { get; set; }
    }
}
