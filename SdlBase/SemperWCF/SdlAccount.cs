/*
 * Plain data holder for a debtor account: its id and type, tax details, phones and e-mail, special
 * text, and two address blocks, postal and work. Each address block keeps a country id rather than
 * a country name.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A debtor account (accountTypeID 3 is a corporate account) with its postal and work addresses.</summary>
    public class SdlAccount
    {
        public int accountID { get; set; }
        public int accountTypeID { get; set; }
        public string name { get; set; }
        /// <summary>
        /// This country id is separate from the two address country ids below.
        /// </summary>
        public int countryID { get; set; }
        public string AccountNumber { get; set; }
        public string VATRegNumber { get; set; }
        /// <summary>
        /// A switch kept apart from VATRegNumber; this class does not tie them together.
        /// </summary>
        public bool Taxed { get; set; }
        public string telNo { get; set; }
        public string faxNo { get; set; }
        public string emailAddress { get; set; }
        public int AddressPostalCntryID { get; set; }
        public string AddressPostalProv { get; set; }
        public string AddressPostalCity { get; set; }
        public string AddressPostalAddress { get; set; }
        public string AddressPostalCode { get; set; }
        public int AddressWorkCntryID { get; set; }
        public string AddressWorkProv { get; set; }
        public string AddressWorkCity { get; set; }
        public string AddressWorkAddress { get; set; }
        public string AddressWorkCode { get; set; }
        /// <summary>The account's special instructions for its reservations.</summary>
        public string SpecialText { get; set; }
    }
}
