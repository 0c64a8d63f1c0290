/*
 * Loads expense types through SdlExpenseType's row loader, optionally active ones only, in
 * description order, and looks up a single description through SdlCache.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    public class SdlExpenseTypes
    {
        public static List<SdlExpenseType> LoadAll(bool IncludeInactive)
        {
            try
            {
                // The text passed is the clause that follows the table. With inactive types
                // excluded, it is a WHERE on IsActive followed by ORDER BY Description, and the
                // trailing space keeps the two parts apart.
                return SdlExpenseType.mRow.LoadAll<SdlExpenseType>((IncludeInactive ? "" : "WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " ") + "ORDER BY Description");
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the expense types", e);
            }
        }

        public static string GetExpenseTypeDescription(int pExpenseTypeID)
        {
            return SdlCache.GetExpenseTypeDescription(pExpenseTypeID);
        }
    }
}
