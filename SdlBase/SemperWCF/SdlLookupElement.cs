using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>One entry of a look-up.</summary>
    public class SdlLookupElement
    {
        public int ID { get; set; }
        public string name { get; set; }
    }
}
