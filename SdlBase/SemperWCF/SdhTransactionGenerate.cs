using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A run that makes charges (ChargeReservation2).</summary>
    public class SdhTransactionGenerate
    {
    }
}
