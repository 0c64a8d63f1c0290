using System;

namespace SdlBase.SemperWCF.Enums
{
    /// <summary>What is reported to Booking.com about one of its reservations.</summary>
    public enum BookingComReportType { ModifyReservation }
}
