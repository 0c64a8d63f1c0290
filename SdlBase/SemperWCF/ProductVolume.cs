using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A volume a product is measured in.</summary>
    public class ProductVolume
    {
        public int VolumeID { get; set; }
        public string Name { get; set; }
        public int AmountInML { get; set; }
    }
}
