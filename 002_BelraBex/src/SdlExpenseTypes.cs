using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlExpenseTypes
    {
        public static List<SdlExpenseType> LoadAll(bool IncludeInactive)
        {
            List<SdlExpenseType> _types = new List<SdlExpenseType>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT ExpenseTypeID,Description,IsTaxable,IsActive," + cTransExist + " FROM SdlExpenseTypes" + (IncludeInactive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Description", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _types.Add(new SdlExpenseType { ExpenseTypeID = database.SQLGetId(_reader, 0), Description = database.SQLGetString(_reader, 1), IsTaxable = database.SQLGetBoolean(_reader, 2), IsActive = database.SQLGetBoolean(_reader, 3), TransExist = database.SQLGetBoolean(_reader, 4) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the expense types", e);
            }
            return _types;
        }

        public static string GetExpenseTypeDescription(int pExpenseTypeID)
        {
            return SdlCache.GetExpenseTypeDescription(pExpenseTypeID);
        }
    }
}
