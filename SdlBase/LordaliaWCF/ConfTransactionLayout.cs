using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>The conference application's layout; its rows are the same display rows.</summary>
    public class ConfTransactionLayout : SdhTransactionLayout
    {
    }
}
