using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A terminal the suite runs on.</summary>
    public class SdlTerminal
    {
        public int TerminalNo { get; set; }
    }
}
