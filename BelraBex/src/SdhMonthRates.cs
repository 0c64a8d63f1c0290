/*
 * Holds and writes a rate name's prices month by month in SdMonthRates. Each row stores a
 * day-by-day price list as comma-separated text for each guest kind. Load replaces mRateVals with
 * the active rows of one month, turning each list into a 31-slot decimal array through days.
 * AddNewProductRates writes the other way: one row per month with the same per-unit price on every
 * day, all inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using BelraBex.Enums;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>A rate's prices for one month (SdMonthRates), per product or product type and day.</summary>
    public class SdhMonthRates
    {
        /// <summary>
        /// One SdMonthRates row: the product, its type and rate type, and five 31-slot price
        /// arrays, one per charge kind.
        /// </summary>
        public struct kRateVals
        {
            public int mProductID;
            public int mProductTypeID;
            public int mRateType;
            // The price of each day of the month, index day-1.
            public decimal[] mUnit;
            public decimal[] mAdultpp;
            public decimal[] mChild1pp;
            public decimal[] mChild2pp;
            public decimal[] mChild3pp;
        }

        /// <summary>
        /// Only Load fills this list; AddNewProductRates writes to the database without touching
        /// it.
        /// </summary>
        public List<kRateVals> mRateVals = new List<kRateVals>();

        public void Load(int pRateNameID, int pMonth, int pYear)
        {
            // A fresh list replaces the old one first, so rows from an earlier load never mix in.
            // If reading fails part way, it holds the rows read so far.
            mRateVals = new List<kRateVals>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // Only active rows for the exact rate name, month and year are read.
                    database.CreateCommand("SELECT ProductID,ProductTypeID,RateType,Unit,Adultpp,Child1pp,Child2pp,Child3pp FROM SdMonthRates WHERE RateNameID=@RateNameID AND MonthVal=@Month AND YearVal=@Year AND IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true), null);
                    database.AddParameter("@RateNameID", DbType.Int32, pRateNameID, ParameterDirection.Input);
                    database.AddParameter("@Month", DbType.Int32, pMonth, ParameterDirection.Input);
                    database.AddParameter("@Year", DbType.Int32, pYear, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            // Every field is set below before the value is added, as a local
                            // struct requires.
                            kRateVals _val;
                            _val.mProductID = database.SQLGetId(_reader, 0);
                            _val.mProductTypeID = database.SQLGetId(_reader, 1);
                            _val.mRateType = database.SQLGetId(_reader, 2);
                            _val.mUnit = days(database.SQLGetString(_reader, 3));
                            _val.mAdultpp = days(database.SQLGetString(_reader, 4));
                            _val.mChild1pp = days(database.SQLGetString(_reader, 5));
                            _val.mChild2pp = days(database.SQLGetString(_reader, 6));
                            _val.mChild3pp = days(database.SQLGetString(_reader, 7));
                            mRateVals.Add(_val);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the month rates", e);
            }
        }

        /// <summary>
        /// Prices the product (and its category, or -1) under the rate name at pPrice a unit on
        /// every day of pMonths months, from this month on.
        /// </summary>
        public bool AddNewProductRates(int pProductID, int pProductTypeID, int pRateNameID, int pMonths, decimal pPrice)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction _trans = database.BeginTransaction();
                    // Starts at the first of the current month. AddMonths moves across year ends,
                    // so November with pMonths 3 gives November, December and January of the next
                    // year. A pMonths of 0 or less writes nothing but still commits and returns
                    // true.
                    DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    for (int i = 0; i < pMonths; i++, _month = _month.AddMonths(1))
                    {
                        database.CreateCommand("INSERT INTO SdMonthRates (RateNameID,ProductID,ProductTypeID,MonthVal,YearVal,RateType,IsActive,Unit) VALUES (@RateNameID,@ProductID,@ProductTypeID,@Month,@Year,@RateType," +
                            DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ",@Unit)", _trans);
                        database.AddParameter("@RateNameID", DbType.Int32, pRateNameID, ParameterDirection.Input);
                        database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                        // A product type of 0 or less is stored as NULL.
                        database.AddParameter("@ProductTypeID", DbType.Int32, pProductTypeID > 0 ? (object)pProductTypeID : DBNull.Value, ParameterDirection.Input);
                        database.AddParameter("@Month", DbType.Int32, _month.Month, ParameterDirection.Input);
                        database.AddParameter("@Year", DbType.Int32, _month.Year, ParameterDirection.Input);
                        database.AddParameter("@RateType", DbType.Int32, (int)RateTypeConsts.PerUnit, ParameterDirection.Input);
                        // Writes one price per day of that month in invariant format with two
                        // decimals, the layout days reads back: 150 in a 28-day February gives
                        // "150.00" repeated 28 times, comma-separated.
                        database.AddParameter("@Unit", DbType.String, string.Join(",", Enumerable.Repeat(pPrice.ToString("0.00", CultureInfo.InvariantCulture), DateTime.DaysInMonth(_month.Year, _month.Month))), ParameterDirection.Input);
                        database.ExecuteNonQuery();
                    }
                    // The commit comes only after every month's insert, so a failure on any month
                    // stops before it.
                    _trans.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Unlike Load, this method logs failures and reports them as false rather than
                // throwing.
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SaveError);
                return false;
            }
        }

        // A comma list of day prices as 31 days; days not listed are 0.
        private static decimal[] days(string pList)
        {
            decimal[] _days = new decimal[31];
            string[] _prices = pList.Split(',');
            // Entries past the 31st are ignored, and an entry that does not parse leaves its day
            // at 0: "100, abc ,120" gives 100, 0, 120 and zeros after.
            for (int i = 0; i < _prices.Length && i < 31; i++)
                decimal.TryParse(_prices[i].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out _days[i]);
            return _days;
        }
    }
}
