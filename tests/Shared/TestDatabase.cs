/*
 * Runs raw SQL on the shared test database for the tests, and each call opens its own handle from
 * the database handler and disposes it before returning. The assembly attribute makes every test
 * run one after another, since they all read and write that one database.
 */
using System;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Suite.Tests
{
    /// <summary>Runs SQL on the test database that db/start.sh started.</summary>
    public static class TestDatabase
    {
        public static void Execute(params string[] pStatements)
        {
            using (IDatabase vDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                foreach (string vSQL in pStatements)
                {
                    vDatabase.CreateCommand(vSQL);
                    vDatabase.ExecuteNonQuery();
                }
            }
        }

        public static void Clear(params string[] pTables)
        {
            foreach (string vTable in pTables)
                Execute("DELETE FROM " + vTable);
        }

        public static object Scalar(string pSQL)
        {
            using (IDatabase vDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                vDatabase.CreateCommand(pSQL);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    // Only the first column of the first row is read: no rows gives null, while a
                    // SQL NULL gives DBNull.
                    return vReader.Read() ? vReader.GetValue(0) : null;
                }
            }
        }
    }
}
