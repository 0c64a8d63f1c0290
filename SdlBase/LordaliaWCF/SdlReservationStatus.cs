using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A reservation status (SdhReservation.ReservationStatusID) and its description.</summary>
    public class SdlReservationStatus
    {
        public int ReservationStatusID { get; set; }
        public string Description { get; set; }
    }
}
