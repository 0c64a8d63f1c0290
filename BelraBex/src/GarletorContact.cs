using System;

namespace BelraBex
{
    /// <summary>A contact of the shared contact database (SdContacts): a guest, booker or an account's person.</summary>
    [Serializable]
    public class GarletorContact
    {
        private static readonly SdlColumns mRow = new SdlColumns(typeof(GarletorContact), "SdContacts", true, "ContactID", "TitleID", "Firstname", "Lastname",
            "TelNumberCell", "TelNumberHome", "TelNumberWork", "EmailAddress", "CountryID", "Comment", "AddressPostalCntryID", "AddressPostalCntry",
            "AddressPostalProv", "AddressPostalCity", "AddressPostalAddress", "AddressPostalCode", "AddressHomeCntryID", "AddressHomeCntry", "AddressHomeProv",
            "AddressHomeCity", "AddressHomeAddress", "AddressHomeCode", "AccountID=accountID", "ContactTypeID", "VenueID", "IDNo=IdentityNumber", "PassportNo=PassPortNumber",
            "DateCreated", "UserID");

        public int ContactID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Nationality { get; set; }
        public string IdentityNumber { get; set; }
        public string PassPortNumber { get; set; }
        public int TitleID { get; set; }
        public string Firstname { get { return FirstName; } set { FirstName = value; } }
        public string Lastname { get { return LastName; } set { LastName = value; } }
        public string TelNumberCell { get; set; }
        public string TelNumberHome { get; set; }
        public string TelNumberWork { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>The nationality.</summary>
        public int CountryID { get; set; }
        /// <summary>The special requirements.</summary>
        public string Comment { get; set; }
        public int AddressPostalCntryID { get; set; }
        public string AddressPostalCntry { get; set; }
        public string AddressPostalProv { get; set; }
        public string AddressPostalCity { get; set; }
        public string AddressPostalAddress { get; set; }
        public string AddressPostalCode { get; set; }
        public int AddressHomeCntryID { get; set; }
        public string AddressHomeCntry { get; set; }
        public string AddressHomeProv { get; set; }
        public string AddressHomeCity { get; set; }
        public string AddressHomeAddress { get; set; }
        public string AddressHomeCode { get; set; }
        /// <summary>The account (company, agent) the contact belongs to.</summary>
        public int accountID { get; set; }
        public int ContactTypeID { get; set; }
        public int VenueID { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>The user who saved the contact last.</summary>
        public int UserID { get; set; }

        public GarletorContact()
        {
        }

        /// <summary>The contact with the ID, or a new one (ID -1) for an ID of zero or below or one not found.</summary>
        public GarletorContact(int pContactID)
        {
            ContactID = -1;
            if (pContactID > 0 && mRow.Load(this, pContactID))
                Nationality = SdlCache.GetCountryString(CountryID);
        }

        public static string GetFirstName(int pContactID)
        {
            return SdlCache.GetText("SELECT Firstname FROM " + mRow.Table + " WHERE ContactID=@ID", pContactID);
        }

        public static string GetLastName(int pContactID)
        {
            return SdlCache.GetText("SELECT Lastname FROM " + mRow.Table + " WHERE ContactID=@ID", pContactID);
        }

        /// <summary>
        /// Saves the contact under the user, as a new one (given its ID and today's date) when it
        /// has no ID yet. A contact needs a last name: without one nothing is saved.
        /// </summary>
        public bool Save(int pUserID)
        {
            if (string.IsNullOrWhiteSpace(Lastname))
                return false;
            UserID = pUserID;
            if (ContactID <= 0)
                DateCreated = DateTime.Now;
            return mRow.Save(this);
        }
    }
}
