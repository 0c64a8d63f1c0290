using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A run that makes charges (ChargeReservation2), and the terminal it runs on.</summary>
    public class SdhTransactionGenerate
    {
        public int TerminalNo { get; set; }
    }
}
