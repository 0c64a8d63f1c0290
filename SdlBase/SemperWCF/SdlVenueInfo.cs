using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>The active venue's settings.</summary>
    public class SdlVenueInfo
    {
        public int VenueID { get; set; }
        public string Name { get; set; }
        public string CurrencySymbol { get; set; }
        /// <summary>The name of the venue's default tax, such as "VAT", heading tax columns.</summary>
        public string DefaultTaxName { get; set; }
        /// <summary>The address of the venue's online payment page that statements link to.</summary>
        public string PaymentAddress { get; set; }
        public int DefaultTitleID { get; set; }
        public int DefaultRateNameID { get; set; }
        /// <summary>Reports are saved with their sheets protected by SuperPassword.</summary>
        public bool ProtectReports { get; set; }
        public string SuperPassword { get; set; }
        /// <summary>A reservation is not kept without the taxes chosen for it.</summary>
        public bool ForceTaxSelection { get; set; }
        /// <summary>"Activities" for a venue that books activities by the day rather than rooms by the night.</summary>
        public string VenueType { get; set; }
        /// <summary>When the stay's charges are made.</summary>
        public Enums.AutomateTransConsts AutomateTransactions { get; set; }
    }
}
