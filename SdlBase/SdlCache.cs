using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;

namespace SdlBase
{
    /// <summary>
    /// What the desktop side keeps of the service's look-ups: each list is loaded from
    /// SdlDB.DBServer when first asked for and kept until it is set again (null reloads it). The
    /// active venue's settings are read from the service each time.
    /// </summary>
    public static class SdlCache
    {
        private static List<SdhProduct> mProducts;
        private static List<SdhProductType> mProductTypes;
        private static List<SubCategory> mSubCategories;
        private static List<ProductVolume> mProductVolumes;
        private static List<ProductWeight> mProductWeights;
        private static List<SdhRateName> mRateNames;
        private static List<SdlCountry> mCountries;
        private static List<SdlAccount> mAccounts;
        private static SdlLookup mLuLookupTitlesActive;
        private static List<LordaliaWCF.SdlReservationStatus> mReservationStatuses;
        private static Dictionary<string, SdlLookup> mLookups = new Dictionary<string, SdlLookup>();
        private static List<int> mRecentFolios = new List<int>();

        /// <summary>The user signed in on this terminal.</summary>
        public static int ActiveUserID { get; set; }

        /// <summary>The terminal this program runs on.</summary>
        public static SdlTerminal ActiveTerminal { get; set; } = new SdlTerminal { TerminalNo = 1 };

        public static int ActiveVenueID { get { return SdlDB.DBServer.GetActiveVenue().VenueID; } }
        public static string ActiveVenueName { get { return SdlDB.DBServer.GetActiveVenue().Name; } }
        public static string ActiveVenueCurrencySymbol { get { return SdlDB.DBServer.GetActiveVenue().CurrencySymbol; } }
        public static int ActiveVenueDefaultRateNameID { get { return SdlDB.DBServer.GetActiveVenue().DefaultRateNameID; } }
        public static string ActiveVenueVenueType { get { return SdlDB.DBServer.GetActiveVenue().VenueType; } }

        public static List<SdhProduct> Products
        {
            get { return mProducts ?? (mProducts = SdlDB.DBServer.LoadAllProducts()); }
            set { mProducts = value; }
        }

        public static List<SdhProductType> ProductTypes
        {
            get { return mProductTypes ?? (mProductTypes = SdlDB.DBServer.LoadAllProductTypes1()); }
            set { mProductTypes = value; }
        }

        public static List<SubCategory> SubCategories
        {
            get { return mSubCategories ?? (mSubCategories = SdlDB.DBServer.LoadAllSubCategories()); }
            set { mSubCategories = value; }
        }

        public static List<ProductVolume> ProductVolumes
        {
            get { return mProductVolumes ?? (mProductVolumes = SdlDB.DBServer.LoadAllProductVolumes()); }
            set { mProductVolumes = value; }
        }

        public static List<ProductWeight> ProductWeights
        {
            get { return mProductWeights ?? (mProductWeights = SdlDB.DBServer.LoadAllProductWeights()); }
            set { mProductWeights = value; }
        }

        public static List<SdhRateName> RateNames
        {
            get { return mRateNames ?? (mRateNames = SdlDB.DBServer.LoadAllRateNames()); }
            set { mRateNames = value; }
        }

        public static List<SdlCountry> Countries
        {
            get { return mCountries ?? (mCountries = SdlDB.DBServer.LoadAllCountries()); }
            set { mCountries = value; }
        }

        public static List<SdlAccount> Accounts
        {
            get { return mAccounts ?? (mAccounts = SdlDB.DBServer.LoadAllAccounts()); }
            set { mAccounts = value; }
        }

        public static List<LordaliaWCF.SdlReservationStatus> ReservationStatuses
        {
            get { return mReservationStatuses ?? (mReservationStatuses = SdlDB.DBServer.LoadAllReservationStatuses()); }
            set { mReservationStatuses = value; }
        }

        /// <summary>The active titles, as a look-up.</summary>
        public static SdlLookup LuLookupTitlesActive
        {
            get { return mLuLookupTitlesActive ?? (mLuLookupTitlesActive = SdlDB.DBServer.LoadTitles(true)); }
            set { mLuLookupTitlesActive = value; }
        }

        /// <summary>The entries of the service's look-up of this name (Users, Taxes, ReservationTypes ...) as combo box entries.</summary>
        public static List<ComboStruct> GetComboItems(string pLookupName)
        {
            if (!mLookups.ContainsKey(pLookupName))
            {
                mLookups[pLookupName] = SdlDB.DBServer.LoadLookup(pLookupName);
            }
            return mLookups[pLookupName].list.ConvertAll(e => new ComboStruct(e.ID, e.name));
        }

        public static string GetDefaultTaxName()
        {
            return SdlDB.DBServer.GetActiveVenue().DefaultTaxName;
        }

        /// <summary>Whether the product is a room; false for no product (an ID of 0 or less).</summary>
        public static bool IsAccommodation(int pProductID)
        {
            SdhProduct lProduct = Products.Find(p => p.ProductID == pProductID);
            return lProduct != null && lProduct.IsAccommodation;
        }

        public static string GetProductName(int pProductID)
        {
            SdhProduct lProduct = Products.Find(p => p.ProductID == pProductID);
            return lProduct == null ? "" : lProduct.Name;
        }

        public static string GetProductDescription(int pProductID)
        {
            SdhProduct lProduct = Products.Find(p => p.ProductID == pProductID);
            return lProduct == null ? "" : lProduct.Description;
        }

        /// <summary>The ID of the product with this name, or -1 when there is none.</summary>
        public static int GetProductID(string pProductName)
        {
            SdhProduct lProduct = Products.Find(p => p.Name == pProductName);
            return lProduct == null ? -1 : lProduct.ProductID;
        }

        /// <summary>Drops every list, so that each is loaded again from the service.</summary>
        internal static void Reset()
        {
            mProducts = null;
            mProductTypes = null;
            mSubCategories = null;
            mProductVolumes = null;
            mProductWeights = null;
            mRateNames = null;
            mCountries = null;
            mAccounts = null;
            mLuLookupTitlesActive = null;
            mReservationStatuses = null;
            mLookups.Clear();
        }

        /// <summary>The reports folder, ending in a separator; documents made on the fly go in its Temp folder.</summary>
        public static string GetReportPath()
        {
            return SdlDB.DefaultReportsPath;
        }

        /// <summary>The country with this ID, or null when there is none.</summary>
        public static SdlCountry CountryGet(int pCountryID)
        {
            return Countries.Find(c => c.ID == pCountryID);
        }

        /// <summary>The reservation status with this ID, or null when there is none.</summary>
        public static LordaliaWCF.SdlReservationStatus GetReservationStatus(int pReservationStatusID)
        {
            return ReservationStatuses.Find(s => s.ReservationStatusID == pReservationStatusID);
        }

        /// <summary>An entry of a combo box: the record's ID and the text shown.</summary>
        public struct ComboStruct
        {
            public int mID;
            public string mName;

            public ComboStruct(int pID, string pName)
            {
                mID = pID;
                mName = pName;
            }

            public override string ToString()
            {
                return mName;
            }
        }

        /// <summary>Puts the reservation first among the reservations this user opened.</summary>
        public static void AddRecentFolio(int pReservationID)
        {
            lock (mRecentFolios)
            {
                mRecentFolios.Remove(pReservationID);
                mRecentFolios.Insert(0, pReservationID);
            }
        }

        /// <summary>The name a contact is shown by: first name and surname.</summary>
        public static string DisplayName(SdlContact pContact)
        {
            return ((pContact.Firstname ?? "") + " " + (pContact.Lastname ?? "")).Trim();
        }

        /// <summary>Takes the contact off the reservation; it stays so until the reservation is saved.</summary>
        public static void RemoveContactFromReservation(ref SdhReservation pRes, int pContactID)
        {
            pRes.Contacts.RemoveAll(c => c.ContactID == pContactID);
        }

        public static bool IsLockedByCRS(SdhReservation pRes)
        {
            return pRes.CRSLocked;
        }

        /// <summary>Whether the active user has the right to the option; pShowMessage tells a user who has not.</summary>
        public static bool MayExecuteOption(ReplicateOptions pOption, bool pShowMessage)
        {
            bool lMay = SdlDB.DBServer.MayExecuteOption(ActiveUserID, pOption);
            if (!lMay && pShowMessage)
            {
                MessageBox.Show("You do not have the right to " + pOption + ".", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return lMay;
        }

        public static string GetAccountName(int pAccountID)
        {
            SdlAccount lAccount = Accounts.Find(a => a.accountID == pAccountID);
            return lAccount == null ? "" : lAccount.name;
        }
    }
}
