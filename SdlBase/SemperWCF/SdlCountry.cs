/*
 * Pairs a country's id with its name.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A country.</summary>
    public class SdlCountry
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
