/*
 * Reads tax rows from SdlTaxes through link tables that tie taxes to other records. GetTaxInfos
 * picks the product-type link table and hands off to LoadTaxInfos. LoadTaxInfos joins the link
 * rows to SdlTaxes and returns id, percentage and active flag in tax-id order. GetTax looks up a
 * single tax's percentage and name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The taxes (SdlTaxes) of product categories and expense types.</summary>
    public class SdhTaxes
    {
        /// <summary>The taxes of a product category, in tax order; the rate name does not change them.</summary>
        public static List<TaxInfo> GetTaxInfos(int pCategoryID, int pRateNameID)
        {
            // The category id is matched against ProductTypeID in SxProductTypeTax.
            return LoadTaxInfos("SxProductTypeTax", "ProductTypeID", pCategoryID);
        }

        /// <summary>The taxes linked through pLinkTable to the row whose pColumn is pID.</summary>
        internal static List<TaxInfo> LoadTaxInfos(string pLinkTable, string pColumn, int pID)
        {
            List<TaxInfo> _taxes = new List<TaxInfo>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // The link table and column are written into the SQL text, since identifiers
                    // cannot be parameters; only the id is bound. Inactive taxes are returned too,
                    // flagged by mIsActive.
                    database.CreateCommand("SELECT T.TaxID,T.Percentage,T.IsActive FROM " + pLinkTable + " L JOIN SdlTaxes T ON T.TaxID=L.TaxID WHERE L." + pColumn + "=@ID ORDER BY T.TaxID", null);
                    database.AddParameter("@ID", DbType.Int32, pID, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _taxes.Add(new TaxInfo { mTaxID = database.SQLGetId(_reader, 0), mPercentage = database.SQLGetDecimal(_reader, 1), mIsActive = database.SQLGetBoolean(_reader, 2) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the taxes", e);
            }
            return _taxes;
        }

        /// <summary>A tax's percentage and name; false when there is no such tax.</summary>
        internal static bool GetTax(int pTaxID, out decimal pPercentage, out string pName)
        {
            // The out values are set before the query so that they hold 0 and an empty name when
            // false is returned.
            pPercentage = 0;
            pName = "";
            // Database errors here propagate as they are, because this method has no wrapping
            // catch.
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT Percentage,Name FROM SdlTaxes WHERE TaxID=@TaxID", null);
                database.AddParameter("@TaxID", DbType.Int32, pTaxID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    if (!_reader.Read())
                        return false;
                    pPercentage = database.SQLGetDecimal(_reader, 0);
                    pName = database.SQLGetString(_reader, 1);
                    return true;
                }
            }
        }
    }
}
