using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>Transactions laid out for a view: their display rows, charges first, then payments and expenses.</summary>
    public class SdhTransactionLayout
    {
        public List<SdhTransaction.sTransDispInfo> Transactions { get; set; } = new List<SdhTransaction.sTransDispInfo>();
    }
}
