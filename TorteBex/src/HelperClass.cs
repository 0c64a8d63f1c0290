using System.Collections.Generic;
using System.Data;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex
{
    /// <summary>Runs the reports' SQL, giving every result set of a batch as a table of the DataSet.</summary>
    public static class HelperClass
    {
        /// <summary>The SQL run on the named database of the server, "" being the venue's.</summary>
        public static DataSet GetDataSet1(string pSQL, string pDatabaseName)
        {
            return SdlCache.GetDataSet(pSQL, null, pDatabaseName);
        }

        /// <summary>The SQL run on the venue's database with the parameters; those it does not use are let be.</summary>
        public static DataSet GetDataSet2(string pSQL, List<DBParam> pParams)
        {
            return SdlCache.GetDataSet(pSQL, pParams);
        }

        /// <summary>The first table, or null when there is none.</summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            return pDataSet != null && pDataSet.Tables.Count > 0 ? pDataSet.Tables[0] : null;
        }
    }
}
