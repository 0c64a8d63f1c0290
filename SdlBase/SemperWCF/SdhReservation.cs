using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A reservation: its room (ProductID), dates, guests and contacts.</summary>
    public class SdhReservation
    {
        public int ReservationID { get; set; }
        public int ProductID { get; set; }
        /// <summary>The main guest: the first contact added.</summary>
        public int ContactID { get; set; }
        public List<SdlContact> Contacts { get; set; } = new List<SdlContact>();
        public DateTime DateArrival { get; set; }
        public DateTime DateDeparture { get; set; }
        public short Adults { get; set; }
        public short Child1 { get; set; }
        public short Child2 { get; set; }
        public short Child3 { get; set; }
        /// <summary>Kept aside, not on the room, because the room was taken for its dates.</summary>
        public bool IsTempStorage { get; set; }
        public int ReservationStatusID { get; set; }
        public int MarketCatID { get; set; }
        public int ReservationText3ID { get; set; }
        public string UserText1 { get; set; }
        public string UserText3 { get; set; }
        public int OtherAccID { get; set; }
        public string Voucher { get; set; }
        /// <summary>The group's master reservation, whose folio the group is billed on; 0 for a single booking.</summary>
        public int GroupReservationFolio { get; set; }
    }
}
