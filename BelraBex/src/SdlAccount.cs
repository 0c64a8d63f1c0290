using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>An account (company, agent, supplier) of the shared contact database, with its people.</summary>
    public class SdlAccount : GarletorAccount
    {
        private static readonly SdlColumns mRow = new SdlColumns(typeof(SdlAccount), "SdAccounts", true, "AccountID=accountID", "Name=name", "AccountTypeID=accountTypeID",
            "CountryID=countryID", "AccountNumber", "VATRegNumber", "Taxed", "TelNo=telNo", "FaxNo=faxNo", "EmailAddress=emailAddress", "AddressPostalCntryID",
            "AddressPostalProv", "AddressPostalCity", "AddressPostalAddress", "AddressPostalCode", "AddressWorkCntryID", "AddressWorkProv", "AddressWorkCity",
            "AddressWorkAddress", "AddressWorkCode", "VenueID", "UserID");

        public int accountID { get; set; }
        public string name { get; set; }
        public int accountTypeID { get; set; }
        public int countryID { get; set; }
        public string AccountNumber { get; set; }
        public string VATRegNumber { get; set; }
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
        public int VenueID { get; set; }
        /// <summary>The user who saved the account last.</summary>
        public int UserID { get; set; }
        /// <summary>The account's people; Save saves each of them (null entries are skipped) under the account.</summary>
        public List<SdlContact> AccountContacts { get; set; } = new List<SdlContact>();

        public SdlAccount()
        {
        }

        /// <summary>The account with the ID, or a new one (ID -1) for an ID of zero or below or one not found.</summary>
        public SdlAccount(int pAccountID)
        {
            accountID = -1;
            if (pAccountID > 0)
                mRow.Load(this, pAccountID);
        }

        /// <summary>True when an account other than pAccountID has the name.</summary>
        public static bool CheckIfAccountNameExist(string pName, int pAccountID)
        {
            return SdlCache.GetAccount(pName, pAccountID).mAccountID > 0;
        }

        /// <summary>
        /// Saves the account under the user (a new one at the active venue when it has no ID yet),
        /// then its people. An account needs a name no other account has; pMessage says why an
        /// account was not saved, and is "" when it was.
        /// </summary>
        public bool Save(int pUserID, out object pMessage)
        {
            pMessage = "";
            if (string.IsNullOrWhiteSpace(name))
                pMessage = "An account needs a name";
            else if (CheckIfAccountNameExist(name, accountID))
                pMessage = "There is an account named " + name + " already";
            if (pMessage.ToString() != "")
                return false;
            UserID = pUserID;
            if (accountID <= 0)
                VenueID = SdlCache.ActiveVenue.VenueID;
            if (!mRow.Save(this))
                return false;
            foreach (SdlContact _contact in AccountContacts)
            {
                if (_contact == null)
                    continue;
                _contact.accountID = accountID;
                _contact.Save(pUserID);
            }
            return true;
        }
    }
}
