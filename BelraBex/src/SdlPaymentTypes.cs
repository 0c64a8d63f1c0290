/*
 * Loads payment types through SdlPaymentType's row loader, optionally active ones only, in
 * description order, and wraps any failure in one exception.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    public class SdlPaymentTypes
    {
        public static List<SdlPaymentType> LoadAll(bool IncludeInactive)
        {
            try
            {
                return SdlPaymentType.mRow.LoadAll<SdlPaymentType>((IncludeInactive ? "" : "WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " ") + "ORDER BY Description");
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the payment types", e);
            }
        }
    }
}
