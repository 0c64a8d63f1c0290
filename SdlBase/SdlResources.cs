/*
 * Fixed English texts for the guest removal and reservation tax messages, looked up by key in a
 * dictionary that is built once when the class is first used. Keys match case-sensitively, because
 * the dictionary uses the default string comparer.
 */
using System;
using System.Collections.Generic;

namespace SdlBase
{
    /// <summary>The texts the forms show, by key.</summary>
    public static class SdlResources
    {
        /// <summary>
        /// Nothing changes this dictionary after its initializer runs; getValue only reads it.
        /// </summary>
        private static readonly Dictionary<string, string> mValues = new Dictionary<string, string>
        {
            { "strRemoveGuest", "Remove the selected guest from this reservation?" },
            { "strHRemoveGuest", "Remove guest" },
            { "strTransRetCredOrClosedTitle", "Retained credit or closed transactions" },
            { "strTransactionP1", "The guest has invoiced transactions on this reservation." },
            { "strTransactionP2", "Cancel the invoice before removing the guest." },
            { "strTransInvoiced", "Transactions invoiced" },
            { "strTransPresent", "The guest has transactions on this reservation." },
            { "strDelAccWillRev", "Removing the guest will reverse them." },
            { "strSureDel", "Are you sure?" },
            { "strTransactions", "Transactions" },
            { "strErrReservationTaxNoneSaved", "No taxes are saved for this reservation. Please choose its taxes." },
        };

        /// <summary>The text of a key; null for a key it does not hold, as a resource manager gives.</summary>
        public static string getValue(string pKey)
        {
            string lValue;
            // TryGetValue avoids the KeyNotFoundException the indexer would throw; a null pKey
            // still throws ArgumentNullException.
            return mValues.TryGetValue(pKey, out lValue) ? lValue : null;
        }
    }
}
