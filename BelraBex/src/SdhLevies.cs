/*
 * Lists the levies defined in SdlLevies in name order, each with its active flag and whether any
 * transaction already refers to it. The loader builds one query, reads every row into a LevyInfo
 * value and wraps any database failure in a single exception naming the levies.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The levies (SdlLevies) charged on top of products, e.g. a tourism levy.</summary>
    public class SdhLevies
    {
        public static List<Structs.Structs.LevyInfo> LoadAll(bool IncludeInactive)
        {
            List<Structs.Structs.LevyInfo> _levies = new List<Structs.Structs.LevyInfo>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // The correlated subquery adds a boolean column that is true once any
                    // SdTransactions row carries the levy; it is read into mTransExist. When
                    // IncludeInactive is false, only active levies are returned.
                    database.CreateCommand("SELECT LevyID,Name,IsActive,(SELECT COUNT(*) FROM SdTransactions T WHERE T.LevyID=SdlLevies.LevyID)>0 FROM SdlLevies" +
                        (IncludeInactive ? "" : " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true)) + " ORDER BY Name", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _levies.Add(new Structs.Structs.LevyInfo { mLevyID = database.SQLGetId(_reader, 0), mName = database.SQLGetString(_reader, 1), mIsActive = database.SQLGetBoolean(_reader, 2), mTransExist = database.SQLGetBoolean(_reader, 3) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the levies", e);
            }
            return _levies;
        }
    }
}
