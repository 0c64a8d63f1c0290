using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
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
        private static SdlVenue mActiveVenue;
        private static List<SellingOptions> mSellingOptions;
        private static List<SdlCountry> mCountries;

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
            get { return mCountries ?? (mCountries = loadCountries()); }
            set { mCountries = value; }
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

        private static List<SdlCountry> loadCountries()
        {
            List<SdlCountry> _countries = new List<SdlCountry>();
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT CountryID,Name,Code FROM SdlCountries ORDER BY Name", null);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                        _countries.Add(new SdlCountry { ID = database.SQLGetId(_reader, 0), Name = database.SQLGetString(_reader, 1), Code = database.SQLGetString(_reader, 2) });
                }
            }
            return _countries;
        }
    }

    /// <summary>The same cache under the name some of the code uses.</summary>
    public class GarletorCache : SdlCache
    {
    }
}
