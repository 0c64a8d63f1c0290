// Stand-in for Booking.com's reservation connection, an outside service: it records each report
// it is sent, so what the suite told Booking.com can be read back.
using System;
using System.Collections.Generic;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;

namespace SuReports
{
    public static class BookingComClient
    {
        /// <summary>What one report told Booking.com about one of its reservations.</summary>
        public class Report
        {
            public BookingComReportType ReportType { get; set; }
            public string BookingComReservationID { get; set; }
            public DateTime DateArrival { get; set; }
            public DateTime DateDeparture { get; set; }
            /// <summary>The departure before the change; DateTime.MinValue when it did not change.</summary>
            public DateTime PreviousDeparture { get; set; }
            public int Adults { get; set; }
        }

        public static List<Report> Reports { get; } = new List<Report>();

        public static void ReportReservation(BookingComReportType pReportType, SdhReservation pRes, DateTime pPreviousDeparture)
        {
            Reports.Add(new Report
            {
                ReportType = pReportType, BookingComReservationID = pRes.BookingComReservationID, DateArrival = pRes.DateArrival,
                DateDeparture = pRes.DateDeparture, PreviousDeparture = pPreviousDeparture, Adults = pRes.Adults
            });
        }
    }
}
