using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A contact with what documents print of it beside the SemperWCF contact's fields.</summary>
    public class SdlContact : SemperWCF.SdlContact
    {
        public string FaxNumberWork { get; set; }
    }
}
