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
        public bool IsActive { get; set; } = true;
        public bool NoShow { get; set; }
        /// <summary>The group's master reservation (its folio); 0 or less for a single booking.</summary>
        public int GroupReservationFolio { get; set; }
        /// <summary>The group's charges go to the master folio.</summary>
        public bool ChargeMaster { get; set; }
        public bool Is24Hours { get; set; }
        public int ConfResID { get; set; }
        public int OtherAccID { get; set; }
        public int BookedByContactID { get; set; }
        public int PaymentContactID { get; set; }
        public int ResponsibleUserID { get; set; }
        public int IntTourOperatorID { get; set; }
        public int ResTypeID { get; set; }
        public int ResReasonID { get; set; }
        public int ReferalID { get; set; }
        public string ETA { get; set; }
        public string ETD { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Remarks { get; set; }
        public string Voucher { get; set; }
        /// <summary>Locked by the central reservation system it came from: not to be changed here.</summary>
        public bool CRSLocked { get; set; }
        /// <summary>The booking's number at Booking.com, when it came from there.</summary>
        public string BookingComReservationID { get; set; }
    }
}
