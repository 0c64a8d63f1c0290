using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A choice for the third user text of reservations.</summary>
    public class SdlReservationTextThree
    {
        public int ReservationText3ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
