// Stand-in for the suite's WCF service (SemperWCF), whose client SdlDB.DBServer is. The service's
// server is not in the project and cannot be had, so this class answers in-process, as the server
// would: it keeps the records it is sent in memory (its lists are the server's store), gives a saved
// record its id, and runs the calls that carry SQL text on the database through DatabaseHandlers.
// The methods each part of the suite calls are in a file of their own, SemperServiceClient.NNN.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace SdlBase.SemperWCF
{
    public partial class SemperServiceClient
    {
        /// <summary>
        /// Stores pRecord in pStore in place of the stored record with its id; a record with no id
        /// yet (0 or less) is given the next one.
        /// </summary>
        private static bool save<T>(List<T> pStore, T pRecord, Func<T, int> pGetID, Action<T, int> pSetID)
        {
            if (pGetID(pRecord) <= 0)
            {
                pSetID(pRecord, pStore.Count == 0 ? 1 : pStore.Max(pGetID) + 1);
            }
            pStore.RemoveAll(r => pGetID(r) == pGetID(pRecord));
            pStore.Add(pRecord);
            return true;
        }

        /// <summary>Runs SQL with its parameters (or none) on the venue database; gives the rows affected.</summary>
        private static int execute(string pSQL, List<DBParam> pParams)
        {
            using (IDatabase lDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                lDatabase.CreateCommand(pSQL);
                foreach (DBParam lParam in pParams ?? new List<DBParam>())
                {
                    lDatabase.AddParameter(lParam.Name, lParam.DBType, lParam.Value, ParameterDirection.Input);
                }
                return lDatabase.ExecuteNonQuery();
            }
        }
    }
}
