using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The row of a business class: its table, key and columns, each held by the property of the
    /// same name (or "Column=Property"). A NULL reads back as -1, "", false, 0 or SQL's first date.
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
            mColumns = pColumns.Select(c => c.Split('=')[0]).ToArray();
            mProperties = pColumns.Select(c => pType.GetProperty(c.Split('=').Last())).ToArray();
        }

        public string Table { get { return mShared ? SdlCache.GetSharedTableName(mTable) : mTable; } }

        /// <summary>The SELECT of the key and the columns, in their order, to which a WHERE may be added.</summary>
        public string Select { get { return "SELECT " + string.Join(",", mColumns) + " FROM " + Table + " "; } }

        /// <summary>Loads the row with the key into pTarget; false when there is none.</summary>
        public bool Load(object pTarget, int pID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(Select + "WHERE " + mColumns[0] + "=@ID", null);
                database.AddParameter("@ID", DbType.Int32, pID, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    if (!_reader.Read())
                        return false;
                    Read(pTarget, database, _reader);
                    return true;
                }
            }
        }

        /// <summary>Sets pTarget's properties from a row read with Select.</summary>
        public void Read(object pTarget, IDatabase pDatabase, DbDataReader pReader)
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
                else _value = pDatabase.SQLGetString(pReader, i);
                mProperties[i].SetValue(pTarget, _value);
            }
        }
    }
}
