using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdhProducts
    {
        public static List<SdhProduct> LoadAll(bool IncludeInActive)
        {
            List<SdhProduct> _products = new List<SdhProduct>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(cSelect + (IncludeInActive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Name", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            _products.Add(read(database, _reader));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the products", e);
            }
            return _products;
        }
    }
}
