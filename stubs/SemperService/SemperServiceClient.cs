// Stand-in for the suite's WCF service (SemperWCF), whose client SdlDB.DBServer is. The service's
// server is not in the project and cannot be had, so this class answers in-process, as the server
// would: it keeps the records it is sent in memory (its lists are the server's store), gives a saved
// record its id, and runs the calls that carry SQL text on the database through DatabaseHandlers.
// The methods each part of the suite calls are in a file of their own, SemperServiceClient.<part>.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DatabaseHandlers.DatabaseInterface;

namespace SdlBase.SemperWCF
{
    public partial class SemperServiceClient
    {
        /// <summary>
        /// Stores a copy of pRecord in pStore in place of the stored record with its id, as a server
        /// keeps what it was sent; a record with no id yet (0 or less) is given the next one.
        /// </summary>
        private static bool save<T>(List<T> pStore, T pRecord, Func<T, int> pGetID, Action<T, int> pSetID)
        {
            if (pGetID(pRecord) <= 0)
            {
                pSetID(pRecord, pStore.Count == 0 ? 1 : pStore.Max(pGetID) + 1);
            }
            pStore.RemoveAll(r => pGetID(r) == pGetID(pRecord));
            pStore.Add((T)copy(pRecord));
            return true;
        }

        /// <summary>
        /// A copy of a record as it comes over the wire, so that the caller's changes stay its own
        /// until it saves them. A record that is not a T yet (T extends its class) is copied into a
        /// new T, as the calls that answer with the fuller LordaliaWCF records do; null stays null.
        /// </summary>
        private static T wire<T>(object pRecord) where T : class
        {
            return (T)copy(pRecord, pRecord is T ? null : typeof(T));
        }

        /// <summary>
        /// A copy of a value, made as pType when it is given, with copies of its lists and records;
        /// texts, values and what cannot be made anew are kept.
        /// </summary>
        private static object copy(object pValue, Type pType = null)
        {
            Type lType = pType ?? pValue?.GetType();
            if (pValue == null || pValue is string || lType.IsValueType || lType.GetConstructor(Type.EmptyTypes) == null)
            {
                return pValue;
            }
            object lCopy = Activator.CreateInstance(lType);
            if (pValue is IList)
            {
                foreach (object lItem in (IList)pValue)
                {
                    ((IList)lCopy).Add(copy(lItem));
                }
                return lCopy;
            }
            foreach (PropertyInfo lProperty in pValue.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                lProperty.SetValue(lCopy, copy(lProperty.GetValue(pValue)));
            }
            return lCopy;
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
