using System;
using DatabaseHandlers.DatabaseInterface;

namespace DatabaseHandlers
{
    public static class DatabaseHandler
    {
        /// <summary>
        /// The connection-string setting; the starting program may replace it. The database it
        /// names is the venue database.
        /// </summary>
        public static string ConnectionString { get; set; } = "Server=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("SUITE_DB_PORT") ?? "3406") + ";User ID=root;Database=suite";

        public static IDatabase GetDatabaseHandler()
        {
            return GetDatabaseHandler("");
        }

        /// <summary>
        /// A new handle on the named database of the same server, or on the venue database for "".
        /// </summary>
        public static IDatabase GetDatabaseHandler(string pDatabaseName)
        {
            return new Database(ConnectionString, pDatabaseName);
        }

        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }
    }
}
