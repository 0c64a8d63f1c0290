/*
 * Implements IDatabase over a single MySQL connection that opens lazily on first use. A caller
 * first calls CreateCommand, which runs the SQL text through TSqlDialect.Translate and replaces
 * the current command. It then adds parameters, optionally sets a timeout, and runs one Execute
 * method. The SQLGet helpers turn NULL columns into fixed defaults. Dispose releases the last
 * transaction and the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using DatabaseHandlers.DatabaseInterface;
using MySqlConnector;

namespace DatabaseHandlers
{
    internal class Database : IDatabase
    {
        /// <summary>
        /// One connection per instance, shared by every command and transaction it creates.
        /// </summary>
        private readonly MySqlConnection mConnection;
        /// <summary>
        /// Null until the first CreateCommand. Each later call replaces it, so parameters added
        /// earlier belong only to the command they were added to.
        /// </summary>
        private MySqlCommand mCommand;
        /// <summary>
        /// Only the most recent transaction is kept. Dispose reaches only that one.
        /// </summary>
        private MySqlTransaction mTransaction;

        public Database(string pConnectionString, string pDatabaseName)
        {
            MySqlConnectionStringBuilder vBuilder = new MySqlConnectionStringBuilder(pConnectionString);
            // An empty name keeps whatever database the connection string already names.
            if (!string.IsNullOrEmpty(pDatabaseName))
                vBuilder.Database = pDatabaseName;
            mConnection = new MySqlConnection(vBuilder.ConnectionString);
        }

        private void open()
        {
            // This check makes the method safe to call before every command and transaction.
            if (mConnection.State != ConnectionState.Open)
                mConnection.Open();
        }

        public void CreateCommand(string pSQL)
        {
            CreateCommand(pSQL, null);
        }

        public void CreateCommand(string pSQL, DbTransaction pTransaction)
        {
            open();
            // The transaction must be null or a MySqlTransaction. Any other DbTransaction fails
            // this cast.
            mCommand = new MySqlCommand(TSqlDialect.Translate(pSQL), mConnection, (MySqlTransaction)pTransaction);
        }

        public void SetCommandTimeout(int pSeconds)
        {
            // Needs a prior CreateCommand, because mCommand is null until then.
            mCommand.CommandTimeout = pSeconds;
        }

        public void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection)
        {
            // A null value is sent as DBNull. The DbType set next overrides the type inferred from
            // the value.
            MySqlParameter vParameter = new MySqlParameter(pName, pValue ?? DBNull.Value);
            vParameter.DbType = pType;
            vParameter.Direction = pDirection;
            mCommand.Parameters.Add(vParameter);
        }

        public DbDataReader ExecuteReader()
        {
            return mCommand.ExecuteReader();
        }

        public int ExecuteNonQuery()
        {
            return mCommand.ExecuteNonQuery();
        }

        public DbTransaction BeginTransaction()
        {
            open();
            // Callers pass the returned transaction to CreateCommand so that later commands run
            // inside it.
            mTransaction = mConnection.BeginTransaction();
            return mTransaction;
        }

        public int SQLGetId(DbDataReader pReader, int pOrdinal)
        {
            // A NULL id reads as -1, which callers can test with the same "> 0" rule used
            // elsewhere for missing ids.
            return pReader.IsDBNull(pOrdinal) ? -1 : Convert.ToInt32(pReader.GetValue(pOrdinal));
        }

        public string SQLGetString(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? "" : Convert.ToString(pReader.GetValue(pOrdinal));
        }

        public bool SQLGetBoolean(DbDataReader pReader, int pOrdinal)
        {
            return !pReader.IsDBNull(pOrdinal) && Convert.ToBoolean(pReader.GetValue(pOrdinal));
        }

        public decimal SQLGetDecimal(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? 0m : Convert.ToDecimal(pReader.GetValue(pOrdinal));
        }

        public DateTime SQLGetDateTime(DbDataReader pReader, int pOrdinal)
        {
            // A NULL date reads as SqlDateTime.MinValue rather than DateTime.MinValue.
            return pReader.IsDBNull(pOrdinal) ? SqlDateTime.MinValue.Value : pReader.GetDateTime(pOrdinal);
        }

        public void Dispose()
        {
            // A transaction that was neither committed nor rolled back is rolled back here.
            if (mTransaction != null)
                mTransaction.Dispose();
            mConnection.Dispose();
        }
    }
}
