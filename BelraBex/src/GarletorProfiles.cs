using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// Contact profiles: each profile class (e.g. "Interests") has instances (e.g. "Golf") that
    /// contacts hold (SxContactProfileInstance), all in the shared contact database.
    /// </summary>
    public class GarletorProfiles
    {
        public struct profileInstance
        {
            public int mID;
            public string mName;
        }

        /// <summary>Fills pInstances with the instances of the profile class, in name order.</summary>
        public static void LoadInstances(int pClassID, ref List<profileInstance> pInstances)
        {
            pInstances = new List<profileInstance>();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT ProfileInstanceID,Name FROM " + SdlCache.GetSharedTableName("SdlProfileInstances") + " WHERE ProfileClassID=@ClassID ORDER BY Name", null);
                    database.AddParameter("@ClassID", DbType.Int32, pClassID, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            pInstances.Add(new profileInstance { mID = database.SQLGetId(_reader, 0), mName = database.SQLGetString(_reader, 1) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the instances of profile class " + pClassID.ToString(), e);
            }
        }
    }
}
