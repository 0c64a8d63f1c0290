// The service's methods that DorraVan calls (imports, reports, statements and invoices), and
// the look-ups SdlCache loads for it. See SemperServiceClient.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace SdlBase.SemperWCF
{
    public partial class SemperServiceClient
    {
        /// <summary>A stock take: the products still on its stock list, and whether it is completed.</summary>
        public class StockTakeSchedule
        {
            public int StockTakeScheduleID { get; set; }
            public List<int> ProductIDs { get; set; } = new List<int>();
            public bool IsCompleted { get; set; }
            public int CompletedByUserID { get; set; }
        }

        /// <summary>A count of one product in one storage area for a stock take.</summary>
        public class StockTakeRecording
        {
            public int StockTakeScheduleID { get; set; }
            public int ProductID { get; set; }
            public int StorageAreaID { get; set; }
            public int UserID { get; set; }
            public DateTime DateRecorded { get; set; }
            public decimal Quantity { get; set; }
        }

        /// <summary>A line of the audit trail.</summary>
        public class Activity
        {
            public string Text { get; set; }
            public Structs.Enums.ActivityCategory Category { get; set; }
            public int ReferenceID { get; set; }
            public int UserID { get; set; }
        }

        /// <summary>The price of a product under a rate name for one month.</summary>
        public class ProductMonthRate
        {
            public int ProductID { get; set; }
            public int RateNameID { get; set; }
            public int MonthVal { get; set; }
            public int YearVal { get; set; }
            public decimal Unit { get; set; }
        }

        public LordaliaWCF.SdlVenueInfo ActiveVenue { get; set; } = new LordaliaWCF.SdlVenueInfo();
        public List<SdlContact> Contacts { get; } = new List<SdlContact>();
        public List<SdhReservation> Reservations { get; } = new List<SdhReservation>();
        public List<SdlAccount> Accounts { get; } = new List<SdlAccount>();
        public List<SdlCountry> Countries { get; } = new List<SdlCountry>();
        public List<SdlMarketCategory> MarketCategories { get; } = new List<SdlMarketCategory>();
        public List<SdlReservationTextThree> ReservationText3s { get; } = new List<SdlReservationTextThree>();
        public List<SdhProduct> Products { get; } = new List<SdhProduct>();
        public List<SdhProductType> ProductTypes { get; } = new List<SdhProductType>();
        public List<SubCategory> SubCategories { get; } = new List<SubCategory>();
        public List<ProductVolume> ProductVolumes { get; } = new List<ProductVolume>();
        public List<ProductWeight> ProductWeights { get; } = new List<ProductWeight>();
        public List<SdhRateName> RateNames { get; } = new List<SdhRateName>();
        public List<ProductMonthRate> MonthRates { get; } = new List<ProductMonthRate>();
        public List<StockTakeSchedule> StockTakeSchedules { get; } = new List<StockTakeSchedule>();
        public List<StockTakeRecording> StockTakeRecordings { get; } = new List<StockTakeRecording>();
        public List<Activity> Activities { get; } = new List<Activity>();

        public LordaliaWCF.SdlVenueInfo GetActiveVenue()
        {
            return ActiveVenue;
        }

        /// <summary>The next id of a table, from SsSequences.</summary>
        public int GetnextValueSequence(string pTableName)
        {
            return BelraBex.GarletorSequence.GetNextValue(pTableName);
        }

        /// <summary>Runs the SQL; gives the rows affected, or -1 when it failed.</summary>
        public int SetDataSet1(string pSQL)
        {
            return SetDataSet2(pSQL, null);
        }

        /// <summary>Runs the SQL with its parameters; gives the rows affected, or -1 when it failed.</summary>
        public int SetDataSet2(string pSQL, List<DBParam> pParams)
        {
            try
            {
                return execute(pSQL, pParams);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
                return -1;
            }
        }

        /// <summary>The titles in SdlTitles, all or the active ones.</summary>
        public SdlLookup LoadTitles(bool pActiveOnly)
        {
            SdlLookup lLookup = new SdlLookup();
            using (IDatabase lDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                lDatabase.CreateCommand("SELECT TitleID,Name FROM SdlTitles" + (pActiveOnly ? " WHERE IsActive=" + SdlDB.SQLBoolean(true) : "") + " ORDER BY Name");
                using (DbDataReader lReader = lDatabase.ExecuteReader())
                {
                    while (lReader.Read())
                    {
                        lLookup.list.Add(new SdlLookupElement { ID = lDatabase.SQLGetId(lReader, 0), name = lDatabase.SQLGetString(lReader, 1) });
                    }
                }
            }
            return lLookup;
        }

        public List<SdlCountry> LoadAllCountries() { return Countries.ToList(); }
        public List<SdlMarketCategory> LoadAllMarketCategories() { return MarketCategories.ToList(); }
        public List<SdlReservationTextThree> LoadAllReservationText3s() { return ReservationText3s.ToList(); }
        public List<SdlAccount> LoadAllAccounts() { return Accounts.ToList(); }
        public List<SdhProduct> LoadAllProducts() { return Products.ToList(); }
        public List<SdhProductType> LoadAllProductTypes1() { return ProductTypes.ToList(); }
        public List<SubCategory> LoadAllSubCategories() { return SubCategories.ToList(); }
        public List<ProductVolume> LoadAllProductVolumes() { return ProductVolumes.ToList(); }
        public List<ProductWeight> LoadAllProductWeights() { return ProductWeights.ToList(); }
        public List<SdhRateName> LoadAllRateNames() { return RateNames.ConvertAll<SdhRateName>(wire<LordaliaWCF.SdhRateName>); }

        /// <summary>A new contact, not saved yet.</summary>
        public SdlContact LoadContact() { return new SdlContact { ContactID = -1 }; }
        public LordaliaWCF.SdhReservation LoadReservation() { return new LordaliaWCF.SdhReservation { ReservationID = -1 }; }
        public SdlAccount LoadAccount() { return new SdlAccount { accountID = -1 }; }
        public SdhProductType LoadProductType() { return new SdhProductType { ProductTypeID = -1 }; }
        public SubCategory LoadSubCategory() { return new SubCategory { SubCategoryID = -1 }; }

        /// <summary>A new product: active, and never issued until it is marked so.</summary>
        public SdhProduct LoadProduct2() { return new SdhProduct { ProductID = -1, IsActive = true, NeverIssued = true }; }

        public bool SaveContact(ref SdlContact pContact, int pUserID) { return save(Contacts, pContact, c => c.ContactID, (c, id) => c.ContactID = id); }
        public bool SaveReservation(ref SdhReservation pRes, int pUserID) { return save(Reservations, pRes, r => r.ReservationID, (r, id) => r.ReservationID = id); }
        public bool SaveAccount(ref SdlAccount pAccount, int pUserID) { return save(Accounts, pAccount, a => a.accountID, (a, id) => a.accountID = id); }
        public bool SaveProduct(ref SdhProduct pProduct) { return save(Products, pProduct, p => p.ProductID, (p, id) => p.ProductID = id); }
        public bool SaveProductType(ref SdhProductType pType) { return save(ProductTypes, pType, t => t.ProductTypeID, (t, id) => t.ProductTypeID = id); }
        public bool SaveSubCategory(ref SubCategory pSubCategory) { return save(SubCategories, pSubCategory, s => s.SubCategoryID, (s, id) => s.SubCategoryID = id); }
        public bool SaveRateName(ref SdhRateName pRateName) { return save(RateNames, pRateName, r => r.RateNameID, (r, id) => r.RateNameID = id); }

        /// <summary>The first and last name of a reservation's main guest; "" for no such reservation.</summary>
        public string GetGuestName(int pReservationID)
        {
            SdhReservation lRes = Reservations.Find(r => r.ReservationID == pReservationID);
            return lRes == null ? "" : GetContactNameSurname(lRes.ContactID);
        }

        /// <summary>A contact's title (from SdlTitles) and surname, such as "Mrs Smith"; "" for no such contact.</summary>
        public string GetContactTitleSurname(int pContactID)
        {
            SdlContact lContact = Contacts.Find(c => c.ContactID == pContactID);
            if (lContact == null) { return ""; }
            SdlLookupElement lTitle = LoadTitles(false).list.Find(t => t.ID == lContact.TitleID);
            return ((lTitle == null ? "" : lTitle.name) + " " + lContact.Lastname).Trim();
        }

        /// <summary>
        /// Links a saved contact to a reservation, which is saved later; the first contact becomes
        /// the main guest.
        /// </summary>
        public bool AddContact(ref SdhReservation pRes, int pContactID)
        {
            SdlContact lContact = Contacts.Find(c => c.ContactID == pContactID);
            if (lContact == null) { return false; }
            pRes.Contacts.Add(lContact);
            if (pRes.ContactID <= 0) { pRes.ContactID = pContactID; }
            return true;
        }

        /// <summary>
        /// The active reservations other than pReservationID that hold the room for part of the
        /// stay from pArrival to pDeparture; a time ("HH:mm") in pETA or pETD narrows the day to the
        /// hour. Reservations in temporary storage do not hold their room.
        /// </summary>
        public int CountReservationsOnProduct1(DateTime pArrival, DateTime pDeparture, string pETA, string pETD, int pProductID, int pReservationID)
        {
            DateTime lFrom = string.IsNullOrEmpty(pETA) ? pArrival : pArrival.Date + TimeSpan.Parse(pETA);
            DateTime lTo = string.IsNullOrEmpty(pETD) ? pDeparture : pDeparture.Date + TimeSpan.Parse(pETD);
            return Reservations.Count(r => r.IsActive && r.ProductID == pProductID && r.ReservationID != pReservationID && !r.IsTempStorage
                && r.DateArrival < lTo && r.DateDeparture > lFrom);
        }

        public void SaveStockTakeRecording(int pStockTakeScheduleID, int pProductID, int pUserID, DateTime pDate, decimal pQuantity, int pStorageAreaID)
        {
            StockTakeRecordings.Add(new StockTakeRecording { StockTakeScheduleID = pStockTakeScheduleID, ProductID = pProductID, UserID = pUserID, DateRecorded = pDate, Quantity = pQuantity, StorageAreaID = pStorageAreaID });
        }

        public void RemoveProductFromStockList(int pStockTakeScheduleID, int pProductID)
        {
            StockTakeSchedule lSchedule = StockTakeSchedules.Find(s => s.StockTakeScheduleID == pStockTakeScheduleID);
            if (lSchedule != null) { lSchedule.ProductIDs.Remove(pProductID); }
        }

        /// <summary>Closes a stock take; false when there is no such open stock take.</summary>
        public bool CompleteStockTakeSchedule(int pStockTakeScheduleID, int pUserID)
        {
            StockTakeSchedule lSchedule = StockTakeSchedules.Find(s => s.StockTakeScheduleID == pStockTakeScheduleID);
            if (lSchedule == null || lSchedule.IsCompleted) { return false; }
            lSchedule.IsCompleted = true;
            lSchedule.CompletedByUserID = pUserID;
            return true;
        }

        public void AddActivity(string pText, Structs.Enums.ActivityCategory pCategory, int pReferenceID, int pUserID)
        {
            Activities.Add(new Activity { Text = pText, Category = pCategory, ReferenceID = pReferenceID, UserID = pUserID });
        }

        /// <summary>
        /// Prices a product under a rate name for pMonths months from pFromMonth of this year (-1:
        /// from the current month), in place of its earlier prices for those months.
        /// </summary>
        public void UpdateProductMonthRate(int pProductID, int pFromMonth, int pRateNameID, int pMonths, decimal pUnit)
        {
            DateTime lMonth = new DateTime(DateTime.Today.Year, pFromMonth > 0 ? pFromMonth : DateTime.Today.Month, 1);
            for (int i = 0; i < pMonths; i++, lMonth = lMonth.AddMonths(1))
            {
                MonthRates.RemoveAll(m => m.ProductID == pProductID && m.RateNameID == pRateNameID && m.MonthVal == lMonth.Month && m.YearVal == lMonth.Year);
                MonthRates.Add(new ProductMonthRate { ProductID = pProductID, RateNameID = pRateNameID, MonthVal = lMonth.Month, YearVal = lMonth.Year, Unit = pUnit });
            }
        }
    }
}
