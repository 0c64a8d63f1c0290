using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A look-up list, such as the active titles.</summary>
    public class SdlLookup
    {
        public List<SdlLookupElement> list { get; set; } = new List<SdlLookupElement>();
    }
}
