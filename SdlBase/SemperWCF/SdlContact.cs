/*
 * Plain data holder for a contact. Every text property starts as "", so a fresh instance gives
 * empty text rather than null. Each address block keeps both a country id and a country name, and
 * nothing here keeps the two in step.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A contact (guest, booker or agent) with its phones and postal and home addresses; a text not given is "".</summary>
    public class SdlContact
    {
        /// <summary>
        /// ContactID and TitleID start at 0, the default for int.
        /// </summary>
        public int ContactID { get; set; }
        public int TitleID { get; set; }
        public string Firstname { get; set; } = "";
        public string Lastname { get; set; } = "";
        public string TelNumberCell { get; set; } = "";
        public string TelNumberHome { get; set; } = "";
        public string TelNumberWork { get; set; } = "";
        public string EmailAddress { get; set; } = "";
        public string Comment { get; set; } = "";
        /// <summary>
        /// This id and the AddressPostalCntry name are stored separately and may disagree.
        /// </summary>
        public int AddressPostalCntryID { get; set; }
        public string AddressPostalCntry { get; set; } = "";
        public string AddressPostalProv { get; set; } = "";
        public string AddressPostalCity { get; set; } = "";
        public string AddressPostalAddress { get; set; } = "";
        public string AddressPostalCode { get; set; } = "";
        public int AddressHomeCntryID { get; set; }
        public string AddressHomeCntry { get; set; } = "";
        public string AddressHomeProv { get; set; } = "";
        public string AddressHomeCity { get; set; } = "";
        public string AddressHomeAddress { get; set; } = "";
        public string AddressHomeCode { get; set; } = "";
    }
}
