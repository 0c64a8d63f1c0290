/*
 * Tells whether any reservation in a list is tentative by counting matching SdReservations rows
 * for each ID.
 */
using System.Collections.Generic;
using System.Linq;
using SBase;

namespace StandalonePOS
{
    public class Reservations
    {
        // SdReservations.ReservationStatusID of a tentative booking.
        private const int cTentativeStatusID = 1;

        /// <summary>True when any of the reservations is tentative.</summary>
        public static bool IsTableReservationsTentative(List<int> pReservationIDs)
        {
            // Returns false at once for a null or empty list.
            if (pReservationIDs == null || pReservationIDs.Count == 0)
                return false;
            // Any stops at the first ID whose count is above zero, so only the IDs up to the first
            // tentative one are queried. For example, with IDs 7 and 9 where 7 is tentative, only
            // 7 is checked.
            return pReservationIDs.Any(id => Utils.CountRows("SdReservations", id, "WHERE ReservationStatusID=" + cTentativeStatusID.ToString() + " AND ReservationID=@ReservationID", "@ReservationID") > 0);
        }
    }
}
