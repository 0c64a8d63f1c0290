using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlPaymentTypes
    {
        public static List<SdlPaymentType> LoadAll(bool IncludeInactive)
        {
            List<SdlPaymentType> _types = new List<SdlPaymentType>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT PaymentTypeID,Description,IsActive," + cTransExist + " FROM SdlPaymentTypes" + (IncludeInactive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Description", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _types.Add(new SdlPaymentType { PaymentTypeID = database.SQLGetId(_reader, 0), Description = database.SQLGetString(_reader, 1), IsActive = database.SQLGetBoolean(_reader, 2), TransExist = database.SQLGetBoolean(_reader, 3) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the payment types", e);
            }
            return _types;
        }
    }
}
