/*
 * Holds a market category's id, its name and an active flag.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A market category of reservations.</summary>
    public class SdlMarketCategory
    {
        public int MarketCategoryID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
