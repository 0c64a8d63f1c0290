/*
 * Holds only the date on which an invoice was issued.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>An issued invoice (SdInvoices).</summary>
    public class SdhInvoice
    {
        public DateTime IssueDate { get; set; }
    }
}
