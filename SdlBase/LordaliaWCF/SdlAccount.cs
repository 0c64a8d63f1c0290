using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A debtor account with its cell number, postal country name and the contact documents address.</summary>
    public class SdlAccount : SemperWCF.SdlAccount
    {
        public string cellNo { get; set; }
        public string AddressPostalCntry { get; set; }
        public int defaultContactID { get; set; }
    }
}
