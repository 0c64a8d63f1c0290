/*
 * Static helpers for the data and form code. CountRows runs a COUNT(*) query through the database
 * handler. The SQL helpers turn ids and strings into SQL text or parameter values, and the
 * SQLObject readers turn nullable column values into plain .NET values with fixed defaults.
 * WriteLog appends to one text log per LogType. No state is shared beyond the fixed log folder, so
 * the helpers can be called in any order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Net.NetworkInformation;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    public static class Utils
    {
        public enum LogType { Error, SaveError, EFT }

        /// <summary>The folder the logs are written to, one file per LogType.</summary>
        public static string LogFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");

        public static int CountRows(string pTable, string pWhere = "")
        {
            // A null parameter name makes the other overload skip AddParameter, so pWhere must not
            // contain a placeholder here.
            return CountRows(pTable, null, pWhere, null);
        }

        /// <summary>Counts the rows of pTable that pWhere (with its WHERE, or "") selects.</summary>
        public static int CountRows(string pTable, object pParamValue, string pWhere, string pParamName)
        {
            using (IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler())
            {
                // Table and condition are joined with one space: pTable "Rooms" with pWhere "WHERE
                // Active = 1" gives "SELECT COUNT(*) FROM Rooms WHERE Active = 1", and an empty
                // pWhere leaves only a trailing space.
                vDatabase.CreateCommand("SELECT COUNT(*) FROM " + pTable + " " + pWhere, null);
                // A DateTime value is bound as DbType.DateTime and any other value as
                // DbType.Object; pParamName must match the placeholder written inside pWhere.
                if (pParamName != null)
                    vDatabase.AddParameter(pParamName, pParamValue is DateTime ? DbType.DateTime : DbType.Object, pParamValue, ParameterDirection.Input);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    // COUNT(*) gives one row, and its first column is read through SQLGetId; if
                    // the reader yields no row the count is 0.
                    return vReader.Read() ? vDatabase.SQLGetId(vReader, 0) : 0;
                }
            }
        }

        /// <summary>An id as SQL text: NULL for no id (zero or less).</summary>
        public static string SQLSetIdStr(int pID)
        {
            // For example 5 gives "5", while 0 and -3 both give "NULL".
            return pID > 0 ? pID.ToString() : "NULL";
        }

        public static string SQLSetIdParm(int pID)
        {
            // Gives exactly the text SQLSetIdStr gives.
            return SQLSetIdStr(pID);
        }

        /// <summary>A quoted SQL string; with pNullIfEmpty an empty or null string gives NULL.</summary>
        public static string SQLString(string pValue, bool pNullIfEmpty)
        {
            if (string.IsNullOrEmpty(pValue))
                return pNullIfEmpty ? "NULL" : "''";
            // Embedded quotes are doubled, so it's becomes 'it''s'.
            return "'" + pValue.Replace("'", "''") + "'";
        }

        /// <summary>A string parameter value; with pNullIfEmpty an empty or null string gives DBNull.</summary>
        public static object SQLStringPar(string pValue, bool pNullIfEmpty)
        {
            // Unlike SQLString, nothing is quoted here, because the value goes into a parameter
            // rather than into the SQL text.
            if (string.IsNullOrEmpty(pValue))
                return pNullIfEmpty ? (object)DBNull.Value : "";
            return pValue;
        }

        public static int SQLObjectGetId(object pValue)
        {
            // Null and DBNull give -1, which SQLSetIdStr turns back into NULL because it is not
            // above zero.
            return pValue == null || pValue == DBNull.Value ? -1 : Convert.ToInt32(pValue);
        }

        public static string SQLObjectGetString(object pValue)
        {
            // A missing value reads as "" rather than null.
            return pValue == null || pValue == DBNull.Value ? "" : Convert.ToString(pValue);
        }

        public static DateTime SQLObjectGetDateTime(object pValue)
        {
            // A missing date reads as SqlDateTime.MinValue, which, unlike DateTime.MinValue, lies
            // within the range a SQL datetime column accepts.
            return pValue == null || pValue == DBNull.Value ? SqlDateTime.MinValue.Value : Convert.ToDateTime(pValue);
        }

        public static decimal SQLObjectGetDecimal(object pValue)
        {
            // A missing amount reads as 0.
            return pValue == null || pValue == DBNull.Value ? 0m : Convert.ToDecimal(pValue);
        }

        public static bool SQLGetObjectBoolean(object pValue)
        {
            // Null and DBNull read as false; any other value goes through Convert.ToBoolean.
            return pValue != null && pValue != DBNull.Value && Convert.ToBoolean(pValue);
        }

        public static void WriteLog(string pMessage, LogType pLogType, bool pShowMessage = false)
        {
            // CreateDirectory does nothing when the folder already exists, so it can run before
            // every write.
            Directory.CreateDirectory(LogFolder);
            // Each LogType writes to its own file named after the enum value, such as Error.log,
            // and every entry is one line that starts with the local time.
            File.AppendAllText(Path.Combine(LogFolder, pLogType + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + pMessage + Environment.NewLine);
        }

        public static void WriteLog(Exception pException, LogType pLogType)
        {
            // The full exception text, stack trace included, is logged as one entry.
            WriteLog(pException.ToString(), pLogType, false);
        }

        public static bool IsConnectedToInternet()
        {
            // This reports only whether some network interface is up, not whether any remote host
            // answers.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
