using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    /// <summary>
    /// One connection with one current command: CreateCommand replaces the command, and the
    /// other members act on it. Disposing rolls back a transaction that was not committed.
    /// </summary>
    public interface IDatabase : IDisposable
    {
        void CreateCommand(string pSQL);
        void CreateCommand(string pSQL, DbTransaction pTransaction);
        void SetCommandTimeout(int pSeconds);
        void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection);
        DbDataReader ExecuteReader();
        int ExecuteNonQuery();
        DbTransaction BeginTransaction();
        int SQLGetId(DbDataReader pReader, int pOrdinal);
        string SQLGetString(DbDataReader pReader, int pOrdinal);
        bool SQLGetBoolean(DbDataReader pReader, int pOrdinal);
        decimal SQLGetDecimal(DbDataReader pReader, int pOrdinal);
        DateTime SQLGetDateTime(DbDataReader pReader, int pOrdinal);
    }
}
