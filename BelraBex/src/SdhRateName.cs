using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>A rate name (SdlRateNames) and the products priced under it (SxRateNameProducts).</summary>
    public class SdhRateName
    {
        private static readonly SdlColumns mRow = new SdlColumns(typeof(SdhRateName), "SdlRateNames", false, "RateNameID", "Name");

        public int RateNameID { get; set; }
        public string Name { get; set; }
        public List<int> ProductIDs { get; set; } = new List<int>();

        /// <summary>Saves the rate name (as a new one when it has no ID yet) with its products.</summary>
        public bool Save()
        {
            return mRow.SaveWithLinks(this, "SxRateNameProducts", "ProductID", ProductIDs);
        }

        /// <summary>The rate names pWhere selects (see SdlColumns.LoadAll), each with its products.</summary>
        internal static List<SdhRateName> Load(string pWhere, object pValue = null)
        {
            List<SdhRateName> _rateNames = mRow.LoadAll<SdhRateName>(pWhere, pValue);
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT RateNameID,ProductID FROM SxRateNameProducts ORDER BY ProductID", null);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                    {
                        int _rateNameID = database.SQLGetId(_reader, 0);
                        _rateNames.Where(r => r.RateNameID == _rateNameID).ToList().ForEach(r => r.ProductIDs.Add(database.SQLGetId(_reader, 1)));
                    }
                }
            }
            return _rateNames;
        }
    }
}
