using System;

namespace SdlBase.SemperWCF.Enums
{
    public class Constants
    {
        /// <summary>The reservation statuses, as ReservationStatusID holds them.</summary>
        public enum Statuses { ResWaitDeparture = 3, ResDeparted = 4, ResNoShow = 5 }
    }
}
