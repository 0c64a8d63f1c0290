using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using BelraBex.Enums;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;
using SPMS2CRS;

namespace BelraBex
{
    /// <summary>
    /// The venue's settings and look-ups, loaded from the database when first asked for and kept
    /// until they are set again (null reloads them).
    /// </summary>
    public class SdlCache
    {
        /// <summary>A price excluding tax worked out from a price including it, and the GP % it gives.</summary>
        public struct CalculationType
        {
            public decimal mPriceExcl;
            public decimal mGpPercentage;
        }

        private static SdlVenue mActiveVenue;
        private static List<SellingOptions> mSellingOptions;
        private static List<SdlCountry> mCountries;
        private static List<SdlExpenseType> mExpenseTypes;
        private static List<SdlPaymentType> mPaymentTypes;
        private static List<SdhProduct> mProducts;
        private static List<PaymentDevice> mPaymentDevices;
        private static List<SocketConnection> mSocketConnections;
        private static SdlLookup mLuLookupTitles;
        private static SdlLookup mLuLookupPOSRevenueIDs;
        private static List<SdlMarketCategory> mMarketCategories;
        private static List<SdlReservationTextThree> mReservationText3s;
        private static List<SdlReferal> mReferals;
        private static List<SdhProductType> mProductTypes;
        private static List<SubCategory> mSubCategories;
        private static List<ProductVolume> mProductVolumes;
        private static List<ProductWeight> mProductWeights;
        private static List<SdhRateName> mRateNames;

        public static SdlVenue ActiveVenue
        {
            get { return mActiveVenue ?? (mActiveVenue = SdlVenue.LoadActive()); }
            set { mActiveVenue = value; }
        }

        public static int VoucherHeader { get { return ActiveVenue.VoucherHeader; } }
        public static int VoucherHeaderNonTax { get { return ActiveVenue.VoucherHeaderNonTax; } }
        public static int VoucherHeaderZeroTax { get { return ActiveVenue.VoucherHeaderZeroTax; } }
        public static int GiftVoucherExpenseTypeID { get { return ActiveVenue.GiftVoucherExpenseTypeID; } }
        public static int MiscellaneousFees { get { return ActiveVenue.MiscellaneousFees; } }
        public static int BirdFeeExpenseTypeID { get { return ActiveVenue.BirdFeeExpenseTypeID; } }

        public static List<SellingOptions> SellingOptions
        {
            get { return mSellingOptions ?? (mSellingOptions = BelraBex.SellingOptions.LoadAll()); }
            set { mSellingOptions = value; }
        }

        public static List<SdlCountry> Countries
        {
            get { return mCountries ?? (mCountries = new SdlColumns(typeof(SdlCountry), "SdlCountries", false, "CountryID=ID", "Name", "Code").LoadAll<SdlCountry>("ORDER BY Name")); }
            set { mCountries = value; }
        }

        public static List<SdlExpenseType> ExpenseTypes
        {
            get { return mExpenseTypes ?? (mExpenseTypes = SdlExpenseTypes.LoadAll(true)); }
            set { mExpenseTypes = value; }
        }

        public static List<SdlPaymentType> PaymentTypes
        {
            get { return mPaymentTypes ?? (mPaymentTypes = SdlPaymentTypes.LoadAll(true)); }
            set { mPaymentTypes = value; }
        }

        public static List<SdhProduct> Products
        {
            get { return mProducts ?? (mProducts = SdhProducts.LoadAll(true)); }
            set { mProducts = value; }
        }

        /// <summary>The card payment terminals (SdlPaymentDevices).</summary>
        public static List<PaymentDevice> PaymentDevices
        {
            get { return mPaymentDevices ?? (mPaymentDevices = loadPaymentDevices()); }
            set { mPaymentDevices = value; }
        }

        /// <summary>The connections to the terminals that work over a socket, opened when first asked for.</summary>
        public static List<SocketConnection> SocketConnections
        {
            get { return mSocketConnections ?? (mSocketConnections = PaymentDevices.Where(d => d.DeviceTypeID == (int)PaymentDeviceTypes.SOCKET).Select(d => new SocketConnection(d)).ToList()); }
            set { mSocketConnections = value; }
        }

        /// <summary>Every title of the shared contact database, the inactive ones too.</summary>
        public static SdlLookup LuLookupTitles
        {
            get { return mLuLookupTitles ?? (mLuLookupTitles = new SdlLookup { list = new SdlColumns(typeof(SdlLookupElement), "SdlTitles", true, "TitleID=ID", "Name=name", "IsActive").LoadAll<SdlLookupElement>("ORDER BY Name") }); }
            set { mLuLookupTitles = value; }
        }

        /// <summary>The active titles (of LuLookupTitles: a title added since it was loaded is not among them).</summary>
        public static SdlLookup LuLookupTitlesActive
        {
            get { return new SdlLookup { list = LuLookupTitles.list.Where(t => t.IsActive).ToList() }; }
        }

        /// <summary>The revenue IDs POS sales are exported under (SdlPOSRevenueIDs).</summary>
        public static SdlLookup LuLookupPOSRevenueIDs
        {
            get { return mLuLookupPOSRevenueIDs ?? (mLuLookupPOSRevenueIDs = new SdlLookup { list = new SdlColumns(typeof(SdlLookupElement), "SdlPOSRevenueIDs", false, "POSRevenueID=ID", "Name=name", "IsActive").LoadAll<SdlLookupElement>("ORDER BY Name") }); }
            set { mLuLookupPOSRevenueIDs = value; }
        }

        public static List<SdlMarketCategory> MarketCategories
        {
            get { return mMarketCategories ?? (mMarketCategories = SdlMarketCategory.mRow.LoadAll<SdlMarketCategory>("ORDER BY Name")); }
            set { mMarketCategories = value; }
        }

        public static List<SdlReservationTextThree> ReservationText3s
        {
            get { return mReservationText3s ?? (mReservationText3s = SdlReservationTextThree.mRow.LoadAll<SdlReservationTextThree>("ORDER BY Name")); }
            set { mReservationText3s = value; }
        }

        public static List<SdlReferal> Referals
        {
            get { return mReferals ?? (mReferals = SdlReferal.mRow.LoadAll<SdlReferal>("ORDER BY Name")); }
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

        /// <summary>The venue's interface settings (the ESD device is a venue setting).</summary>
        public static SdlVenue Interfaces { get { return ActiveVenue; } }

        /// <summary>The name of a table of the shared contact database, as a query can name it.</summary>
        public static string GetSharedTableName(string pTableName)
        {
            return ActiveVenue.ContactDatabaseName + "." + pTableName;
        }

        public static string GetPaymentTypeDescription(int pPaymentTypeID)
        {
            SdlPaymentType _type = PaymentTypes.FirstOrDefault(t => t.PaymentTypeID == pPaymentTypeID);
            return _type != null ? _type.Description : "";
        }

        public static string GetExpenseTypeDescription(int pExpenseTypeID)
        {
            SdlExpenseType _type = ExpenseTypes.FirstOrDefault(t => t.ExpenseTypeID == pExpenseTypeID);
            return _type != null ? _type.Description : "";
        }

        /// <summary>The taxes of an expense type, in tax order.</summary>
        public static List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            return SdhTaxes.LoadTaxInfos("SxExpenseTypeTax", "ExpenseTypeID", pExpenseTypeID);
        }

        /// <summary>
        /// The tax contained in a tax-inclusive amount, to the cent: 115.00 at 15 % holds 15.00.
        /// An unknown tax gives 0.
        /// </summary>
        public static decimal CalculateTax(decimal pAmount, int pTaxID)
        {
            decimal _percentage;
            string _name;
            if (!SdhTaxes.GetTax(pTaxID, out _percentage, out _name))
                return 0;
            return Math.Round(pAmount * _percentage / (100 + _percentage), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The tax contained in a tax-inclusive amount, with the tax's name as the label (kept when
        /// the tax is unknown); the line is taxed as a long stay when pLongStay says so.
        /// </summary>
        public static decimal CalculateTax(out bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDate, ref string pTaxLabel, int pQuantity, bool pLongStay, int pRateNameID)
        {
            decimal _percentage;
            string _name;
            pIsLongStay = pLongStay;
            if (SdhTaxes.GetTax(pTaxID, out _percentage, out _name))
                pTaxLabel = _name;
            return CalculateTax(pAmount, pTaxID);
        }

        public static string GetUserFirstLastName(int pUserID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT Firstname,Lastname FROM SdlUsers WHERE UserID=@UserID", null);
                database.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? (database.SQLGetString(_reader, 0) + " " + database.SQLGetString(_reader, 1)).Trim() : "";
                }
            }
        }

        /// <summary>The product, or null when there is none with the ID.</summary>
        public static SdhProduct GetProduct(int pProductID)
        {
            return Products.FirstOrDefault(p => p.ProductID == pProductID);
        }

        public static int GetProductTypeID(int pProductID)
        {
            SdhProduct _product = GetProduct(pProductID);
            return _product != null ? _product.ProductTypeID : -1;
        }

        /// <summary>False only for a product whose type is accommodation.</summary>
        public static bool IsNonAccommodation(int pProductID)
        {
            return SBase.Utils.CountRows("SdlProducts P JOIN SdlProductTypes T ON T.ProductTypeID=P.ProductTypeID", pProductID, "WHERE P.ProductID=@ProductID AND T.IsNonAccommodation=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false), "@ProductID") == 0;
        }

        /// <summary>The device type (PaymentDeviceTypes) of a card terminal, 0 for no such terminal.</summary>
        public static int GetPaymentDeviceType(int pDeviceID)
        {
            return PaymentDevices.FirstOrDefault(d => d.DeviceID == pDeviceID).DeviceTypeID;
        }

        public static void RestartSocketConection(SocketConnection pConnection)
        {
            pConnection.Connect();
        }

        /// <summary>
        /// Runs the SQL with its parameters on the named database ("" for the venue's) and gives
        /// each result set as a table (none for a statement that returns no rows).
        /// </summary>
        public static DataSet GetDataSet(string pSQL, List<DBParam> pParams = null, string pDatabaseName = "")
        {
            DataSet _set = new DataSet();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(pDatabaseName))
            {
                database.CreateCommand(pSQL, null);
                foreach (DBParam _param in pParams ?? new List<DBParam>())
                    database.AddParameter(_param.Name, _param.DBType, _param.Value, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (!_reader.IsClosed)
                    {
                        if (_reader.FieldCount == 0)
                        {
                            if (!_reader.NextResult())
                                break;
                            continue;
                        }
                        DataTable _table = new DataTable();
                        _table.Load(_reader);
                        _set.Tables.Add(_table);
                    }
                }
            }
            return _set;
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

        /// <summary>The client of the undesirables register's web service.</summary>
        public static PMS2WEBClient PMS2WEB { get; set; } = new PMS2WEBClient();

        /// <summary>
        /// The country with this name or code; an unknown one comes back with ID 0 and the name as given.
        /// </summary>
        public static SdlCountry CountryGet(string pCountry)
        {
            SdlCountry _country = Countries.FirstOrDefault(c => string.Equals(c.Name, pCountry, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Code, pCountry, StringComparison.OrdinalIgnoreCase));
            return _country ?? new SdlCountry { ID = 0, Name = pCountry };
        }

        private static List<PaymentDevice> loadPaymentDevices()
        {
            List<PaymentDevice> _devices = new List<PaymentDevice>();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT DeviceID,DeviceTypeID,IPAddress,Port FROM SdlPaymentDevices", null);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                        _devices.Add(new PaymentDevice { DeviceID = database.SQLGetId(_reader, 0), DeviceTypeID = database.SQLGetId(_reader, 1), IPAddress = database.SQLGetString(_reader, 2), Port = database.SQLGetId(_reader, 3) });
                }
            }
            return _devices;
        }
    }

    /// <summary>The same cache under the name some of the code uses.</summary>
    public class GarletorCache : SdlCache
    {
    }
}
