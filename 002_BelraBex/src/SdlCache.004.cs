using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using BelraBex.Enums;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The look-ups and calculations the data side's reports and imports use.</summary>
    public partial class SdlCache
    {
        /// <summary>A price excluding tax worked out from a price including it, and the GP % it gives.</summary>
        public struct CalculationType
        {
            public decimal mPriceExcl;
            public decimal mGpPercentage;
        }

        private static SdlLookup mLuLookupTitles;
        private static List<SdlMarketCategory> mMarketCategories;
        private static List<SdlReservationTextThree> mReservationText3s;

        /// <summary>Every title of the shared contact database, the inactive ones too.</summary>
        public static SdlLookup LuLookupTitles
        {
            get { return mLuLookupTitles ?? (mLuLookupTitles = new SdlLookup { list = loadNamed("SELECT TitleID,Name,IsActive FROM " + GetSharedTableName("SdlTitles") + " ORDER BY Name", (i, n, a) => new SdlLookupElement { ID = i, name = n, IsActive = a }) }); }
            set { mLuLookupTitles = value; }
        }

        public static List<SdlMarketCategory> MarketCategories
        {
            get { return mMarketCategories ?? (mMarketCategories = loadNamed("SELECT MarketCategoryID,Name,IsActive FROM SdlMarketCategories ORDER BY Name", (i, n, a) => new SdlMarketCategory { MarketCategoryID = i, Name = n, IsActive = a })); }
            set { mMarketCategories = value; }
        }

        public static List<SdlReservationTextThree> ReservationText3s
        {
            get { return mReservationText3s ?? (mReservationText3s = loadNamed("SELECT ReservationText3ID,Name,IsActive FROM SdlReservationTextThrees ORDER BY Name", (i, n, a) => new SdlReservationTextThree { ReservationText3ID = i, Name = n, IsActive = a })); }
            set { mReservationText3s = value; }
        }

        private static SdlLookup mLuLookupPOSRevenueIDs;
        private static List<SdlReferal> mReferals;
        private static List<SdhProductType> mProductTypes;
        private static List<SubCategory> mSubCategories;
        private static List<ProductVolume> mProductVolumes;
        private static List<ProductWeight> mProductWeights;
        private static List<SdhRateName> mRateNames;

        /// <summary>The active titles (of LuLookupTitles: a title added since it was loaded is not among them).</summary>
        public static SdlLookup LuLookupTitlesActive
        {
            get { return new SdlLookup { list = LuLookupTitles.list.Where(t => t.IsActive).ToList() }; }
        }

        /// <summary>The revenue IDs POS sales are exported under (SdlPOSRevenueIDs).</summary>
        public static SdlLookup LuLookupPOSRevenueIDs
        {
            get { return mLuLookupPOSRevenueIDs ?? (mLuLookupPOSRevenueIDs = new SdlLookup { list = loadNamed("SELECT POSRevenueID,Name,IsActive FROM SdlPOSRevenueIDs ORDER BY Name", (i, n, a) => new SdlLookupElement { ID = i, name = n, IsActive = a }) }); }
            set { mLuLookupPOSRevenueIDs = value; }
        }

        public static List<SdlReferal> Referals
        {
            get { return mReferals ?? (mReferals = loadNamed("SELECT ReferalID,Name,IsActive FROM SdlReferals ORDER BY Name", (i, n, a) => new SdlReferal { ReferalID = i, Name = n, IsActive = a })); }
            set { mReferals = value; }
        }

        public static List<SdhProductType> ProductTypes
        {
            get { return mProductTypes ?? (mProductTypes = SdhProductTypes.LoadAll()); }
            set { mProductTypes = value; }
        }

        public static List<SubCategory> SubCategories
        {
            get { return mSubCategories ?? (mSubCategories = BelraBex.SubCategories.LoadAll()); }
            set { mSubCategories = value; }
        }

        public static List<ProductVolume> ProductVolumes
        {
            get { return mProductVolumes ?? (mProductVolumes = ProductVolume.mRow.LoadAll<ProductVolume>("ORDER BY AmountInML")); }
            set { mProductVolumes = value; }
        }

        public static List<ProductWeight> ProductWeights
        {
            get { return mProductWeights ?? (mProductWeights = ProductWeight.mRow.LoadAll<ProductWeight>("ORDER BY AmountInMG")); }
            set { mProductWeights = value; }
        }

        /// <summary>The rate names, each with its products.</summary>
        public static List<SdhRateName> RateNames
        {
            get { return mRateNames ?? (mRateNames = SdhRateName.Load("ORDER BY Name")); }
            set { mRateNames = value; }
        }

        /// <summary>The account with the name (other than pAccountID); an ID of -1 when there is none.</summary>
        public static Structs.Structs.AccountsStruct GetAccount(string pName, int pAccountID = -1)
        {
            Structs.Structs.AccountsStruct _account = new Structs.Structs.AccountsStruct { mAccountID = -1, mName = pName };
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT TOP 1 AccountID,Name FROM " + GetSharedTableName("SdAccounts") + " WHERE Name=@Name AND AccountID<>@AccountID ORDER BY AccountID", null);
                database.AddParameter("@Name", DbType.String, pName, ParameterDirection.Input);
                database.AddParameter("@AccountID", DbType.Int32, pAccountID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    if (_reader.Read())
                    {
                        _account.mAccountID = database.SQLGetId(_reader, 0);
                        _account.mName = database.SQLGetString(_reader, 1);
                    }
                }
            }
            return _account;
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count == 0;
        }

        /// <summary>False only for a category of accommodation.</summary>
        public static bool IsTypeNonAccommodation(int pProductTypeID)
        {
            return SBase.Utils.CountRows("SdlProductTypes", pProductTypeID, "WHERE ProductTypeID=@ProductTypeID AND IsNonAccommodation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false), "@ProductTypeID") == 0;
        }

        /// <summary>The country's name, "" for no such country.</summary>
        public static string GetCountryString(int pCountryID)
        {
            SdlCountry _country = Countries.FirstOrDefault(c => c.ID == pCountryID);
            return _country != null ? _country.Name : "";
        }

        /// <summary>How the product is measured; None for a product not in the cache.</summary>
        public static MeasurementTypes GetProductMeasurementType(int pProductID)
        {
            SdhProduct _product = GetProduct(pProductID);
            return _product != null ? (MeasurementTypes)_product.MeasurementTypeID : MeasurementTypes.None;
        }

        /// <summary>
        /// The price excluding tax (the price itself when the product is not taxable) and the gross
        /// profit on the cost as a percentage of it: 115 at 15 % with a cost of 40 gives 100 and
        /// 60 %. A price of nothing gives a GP % of 0.
        /// </summary>
        public static CalculationType CalculateAmountsFromPriceIncl(decimal pPriceIncl, decimal pCostPrice, decimal pTaxPercentage, bool pIsTaxable)
        {
            CalculationType _amounts;
            _amounts.mPriceExcl = Math.Round(pIsTaxable ? pPriceIncl * 100 / (100 + pTaxPercentage) : pPriceIncl, 2, MidpointRounding.AwayFromZero);
            _amounts.mGpPercentage = _amounts.mPriceExcl != 0 ? Math.Round((_amounts.mPriceExcl - pCostPrice) * 100 / _amounts.mPriceExcl, 2, MidpointRounding.AwayFromZero) : 0;
            return _amounts;
        }

        /// <summary>The text the query (of one parameter, @ID) gives first, "" when it gives none.</summary>
        internal static string GetText(string pSQL, int pID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(pSQL, null);
                database.AddParameter("@ID", DbType.Int32, pID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? database.SQLGetString(_reader, 0) : "";
                }
            }
        }

        // The rows of a query of an ID, a name and an active flag, each made into a T.
        private static List<T> loadNamed<T>(string pSQL, Func<int, string, bool, T> pMake)
        {
            List<T> _list = new List<T>();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(pSQL, null);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                        _list.Add(pMake(database.SQLGetId(_reader, 0), database.SQLGetString(_reader, 1), database.SQLGetBoolean(_reader, 2)));
                }
            }
            return _list;
        }
    }
}
