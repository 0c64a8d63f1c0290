using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The row of a business class: its table, key and columns, each held by the property of the
    /// same name (or "Column=Property"; a column in brackets, after the others, is worked out by
    /// the query and only read). An int of -1 (no ID; with NullBelowOne any of zero or below) and
    /// dates before SQL's first date are NULL in the row, enums their number; a NULL reads back as
    /// -1, "", false, 0 or SQL's first date.
    /// </summary>
    internal class SdlColumns
    {
        private readonly string mTable;
        private readonly bool mShared;
        private readonly string[] mColumns;
        private readonly PropertyInfo[] mProperties;

        /// <param name="pShared">The table is one of the shared contact database.</param>
        /// <param name="pColumns">The key column first, then the others.</param>
        public SdlColumns(Type pType, string pTable, bool pShared, params string[] pColumns)
        {
            mTable = pTable;
            mShared = pShared;
            mColumns = pColumns.Select(c => c.Contains("=") ? c.Substring(0, c.LastIndexOf('=')) : c).ToArray();
            mProperties = pColumns.Select(c => pType.GetProperty(c.Substring(c.LastIndexOf('=') + 1))).ToArray();
        }

        public string Table { get { return mShared ? SdlCache.GetSharedTableName(mTable) : mTable; } }

        /// <summary>Ints of zero or below are NULL in the row too, for rows whose IDs of zero or below mean none.</summary>
        public bool NullBelowOne { get; set; }

        /// <summary>Loads the row with the key into pTarget; false when there is none.</summary>
        public bool Load(object pTarget, int pID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(select(0) + "WHERE " + mColumns[0] + "=@ID", null);
                database.AddParameter("@ID", DbType.Int32, pID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    if (!_reader.Read())
                        return false;
                    read(pTarget, database, _reader);
                    return true;
                }
            }
        }

        /// <summary>
        /// The rows that pWhere (with its WHERE and ORDER BY, or "") selects, each as a new T, at
        /// most pTop of them when pTop is above 0, read on pDatabase or on a connection of their
        /// own when it is null; pWhere may use one parameter, @Value.
        /// </summary>
        public List<T> LoadAll<T>(string pWhere, object pValue = null, int pTop = 0, IDatabase pDatabase = null) where T : new()
        {
            List<T> _list = new List<T>();
            IDatabase database = pDatabase ?? DatabaseHandlers.DatabaseHandler.GetDatabaseHandler();
            try
            {
                database.CreateCommand(select(pTop) + pWhere, null);
                database.AddParameter("@Value", pValue is int ? DbType.Int32 : DbType.String, pValue, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    while (_reader.Read())
                    {
                        T _item = new T();
                        read(_item, database, _reader);
                        _list.Add(_item);
                    }
                }
            }
            finally
            {
                if (pDatabase == null)
                    database.Dispose();
            }
            return _list;
        }

        /// <summary>
        /// Inserts pTarget as a new row, giving it the next ID of the table, when its key is zero or
        /// below; else writes it over its row, in the transaction given. False when no row was written.
        /// </summary>
        public bool Save(object pTarget, IDatabase pDatabase, DbTransaction pTransaction = null)
        {
            bool _new = (int)mProperties[0].GetValue(pTarget) <= 0;
            if (_new)
                mProperties[0].SetValue(pTarget, GarletorSequence.GetNextValue(mTable));
            string[] _columns = mColumns.Where(c => !c.StartsWith("(")).ToArray();
            pDatabase.CreateCommand(_new
                ? "INSERT INTO " + Table + " (" + string.Join(",", _columns) + ") VALUES (@" + string.Join(",@", _columns) + ")"
                : "UPDATE " + Table + " SET " + string.Join(",", _columns.Skip(1).Select(c => c + "=@" + c)) + " WHERE " + mColumns[0] + "=@" + mColumns[0], pTransaction);
            for (int i = 0; i < _columns.Length; i++)
            {
                object _value = mProperties[i].GetValue(pTarget);
                DbType _type = DbType.String;
                if (_value is int) { _type = DbType.Int32; if ((int)_value == -1 || (NullBelowOne && (int)_value <= 0)) _value = DBNull.Value; }
                else if (_value is decimal) _type = DbType.Decimal;
                else if (_value is bool) _type = DbType.Boolean;
                else if (_value is short) _type = DbType.Int16;
                else if (_value is DateTime) { _type = DbType.DateTime; if ((DateTime)_value < SqlDateTime.MinValue.Value) _value = DBNull.Value; }
                else if (_value is Enum) { _type = DbType.Int32; _value = Convert.ToInt32(_value); }
                pDatabase.AddParameter("@" + _columns[i], _type, _value, ParameterDirection.Input);
            }
            if (pDatabase.ExecuteNonQuery() > 0)
                return true;
            if (_new)
                mProperties[0].SetValue(pTarget, -1);
            return false;
        }

        /// <summary>Save on a connection of its own; a failure is logged, leaves a new row without its ID (-1) and gives false.</summary>
        public bool Save(object pTarget)
        {
            bool _new = (int)mProperties[0].GetValue(pTarget) <= 0;
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    return Save(pTarget, database);
                }
            }
            catch (Exception e)
            {
                if (_new)
                    mProperties[0].SetValue(pTarget, -1);
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SaveError);
                return false;
            }
        }

        /// <summary>
        /// Save, in one transaction with the rows of pLinkTable that link the row (by its key) to
        /// each of pLinkedIDs in their order under pLinkColumn, in place of the links it had.
        /// </summary>
        public bool SaveWithLinks(object pTarget, string pLinkTable, string pLinkColumn, IEnumerable<int> pLinkedIDs)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction _trans = database.BeginTransaction();
                    if (!Save(pTarget, database, _trans))
                        return false;
                    object _key = mProperties[0].GetValue(pTarget);
                    database.CreateCommand("DELETE FROM " + pLinkTable + " WHERE " + mColumns[0] + "=@Key", _trans);
                    database.AddParameter("@Key", DbType.Int32, _key, ParameterDirection.Input);
                    database.ExecuteNonQuery();
                    foreach (int _linkedID in pLinkedIDs)
                    {
                        database.CreateCommand("INSERT INTO " + pLinkTable + " (" + mColumns[0] + "," + pLinkColumn + ") VALUES (@Key,@LinkedID)", _trans);
                        database.AddParameter("@Key", DbType.Int32, _key, ParameterDirection.Input);
                        database.AddParameter("@LinkedID", DbType.Int32, _linkedID, ParameterDirection.Input);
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

        // Sets pTarget's properties from a row of the key and the columns, in their order.
        private void read(object pTarget, IDatabase pDatabase, DbDataReader pReader)
        {
            for (int i = 0; i < mProperties.Length; i++)
            {
                Type _type = mProperties[i].PropertyType;
                object _value;
                if (_type == typeof(int)) _value = pDatabase.SQLGetId(pReader, i);
                else if (_type == typeof(decimal)) _value = pDatabase.SQLGetDecimal(pReader, i);
                else if (_type == typeof(bool)) _value = pDatabase.SQLGetBoolean(pReader, i);
                else if (_type == typeof(DateTime)) _value = pDatabase.SQLGetDateTime(pReader, i);
                else if (_type == typeof(short)) _value = (short)pDatabase.SQLGetDecimal(pReader, i);
                else if (_type.IsEnum) _value = Enum.ToObject(_type, pDatabase.SQLGetId(pReader, i));
                else _value = pDatabase.SQLGetString(pReader, i);
                mProperties[i].SetValue(pTarget, _value);
            }
        }

        // The SELECT of the key and the columns, in their order (the first pTop rows when it is above 0), to which a WHERE may be added.
        private string select(int pTop)
        {
            return "SELECT " + (pTop > 0 ? "TOP " + pTop.ToString() + " " : "") + string.Join(",", mColumns) + " FROM " + Table + " ";
        }
    }
}
