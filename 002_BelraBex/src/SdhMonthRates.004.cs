using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using BelraBex.Enums;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdhMonthRates
    {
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
                    DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    for (int i = 0; i < pMonths; i++, _month = _month.AddMonths(1))
                    {
                        database.CreateCommand("INSERT INTO SdMonthRates (RateNameID,ProductID,ProductTypeID,MonthVal,YearVal,RateType,IsActive,Unit) VALUES (@RateNameID,@ProductID,@ProductTypeID,@Month,@Year,@RateType," +
                            DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ",@Unit)", _trans);
                        database.AddParameter("@RateNameID", DbType.Int32, pRateNameID, ParameterDirection.Input);
                        database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                        database.AddParameter("@ProductTypeID", DbType.Int32, pProductTypeID > 0 ? (object)pProductTypeID : DBNull.Value, ParameterDirection.Input);
                        database.AddParameter("@Month", DbType.Int32, _month.Month, ParameterDirection.Input);
                        database.AddParameter("@Year", DbType.Int32, _month.Year, ParameterDirection.Input);
                        database.AddParameter("@RateType", DbType.Int32, (int)RateTypeConsts.PerUnit, ParameterDirection.Input);
                        database.AddParameter("@Unit", DbType.String, string.Join(",", Enumerable.Repeat(pPrice.ToString("0.00", CultureInfo.InvariantCulture), DateTime.DaysInMonth(_month.Year, _month.Month))), ParameterDirection.Input);
                        database.ExecuteNonQuery();
                    }
                    _trans.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SaveError);
                return false;
            }
        }
    }
}
