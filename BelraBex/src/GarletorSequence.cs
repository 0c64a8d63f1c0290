/*
 * Hands out per-table integer ids from the SsSequences counter table, whose NextValue column holds
 * the id the next caller will receive. GetNextValue advances the counter first and then reads the
 * old value back inside the same transaction. It creates the counter row on a table's first
 * request.
 */
using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public class GarletorSequence
    {
        /// <summary>
        /// The next unused id of a table, kept in SsSequences; the row is locked while it is
        /// taken, so terminals that ask at once get different ids.
        /// </summary>
        public static int GetNextValue(string pTableName)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction _trans = database.BeginTransaction();
                    database.CreateCommand("UPDATE SsSequences SET NextValue=NextValue+1 WHERE TableName=@TableName", _trans);
                    database.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                    int _id = 1;
                    // ExecuteNonQuery returns the affected row count. A count of 0 means the table
                    // has no counter yet, so the row is created at 2 and this first caller keeps
                    // the default id of 1.
                    if (database.ExecuteNonQuery() == 0)
                    {
                        database.CreateCommand("INSERT INTO SsSequences (TableName,NextValue) VALUES (@TableName,2)", _trans);
                        database.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                        database.ExecuteNonQuery();
                    }
                    else
                    {
                        // The UPDATE has already advanced the counter, so the id handed out is one
                        // less: a NextValue of 5 becomes 6 and this returns 5.
                        database.CreateCommand("SELECT NextValue-1 FROM SsSequences WHERE TableName=@TableName", _trans);
                        database.AddParameter("@TableName", DbType.String, pTableName, ParameterDirection.Input);
                        using (DbDataReader _reader = database.ExecuteReader())
                        {
                            if (_reader.Read())
                                _id = database.SQLGetId(_reader, 0);
                        }
                    }
                    // The commit comes after the read so the increment and the id read back stay
                    // one unit; any exception before it skips the commit.
                    _trans.Commit();
                    return _id;
                }
            }
            catch (Exception e)
            {
                // Every failure, from opening the connection to the commit, surfaces as one
                // exception that names the table and holds the cause inside.
                throw new Exception("Could not get the next value of " + pTableName, e);
            }
        }
    }
}
