/*
 * Holds the venue's settings read from SdlVenues and answers whether a room is already booked over
 * a stay. LoadActive reads the single row with the lowest VenueID into a new instance by column
 * position. CountReservationsOnProduct counts overlapping reservations in SdReservations,
 * combining the given dates with optional clock times before comparing.
 */
using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The venue's settings, one row of SdlVenues.</summary>
    public class SdlVenue
    {
        public int VenueID { get; set; }
        public string Name { get; set; }
        public int AccountID { get; set; }
        /// <summary>The shared contact database of the same server.</summary>
        public string ContactDatabaseName { get; set; } = "suite_contacts";
        public int VoucherHeader { get; set; }
        public int VoucherHeaderNonTax { get; set; }
        public int VoucherHeaderZeroTax { get; set; }
        public int GiftVoucherExpenseTypeID { get; set; }
        public int MiscellaneousFees { get; set; }
        public int BirdFeeExpenseTypeID { get; set; }
        public bool AllocateSupervisorPaymentsToWaiter { get; set; }
        public int DefaultRateNameID { get; set; }
        public int ESDDeviceID { get; set; }
        /// <summary>The title of a contact saved without one.</summary>
        public int DefaultTitleID { get; set; }
        /// <summary>The user the interfaces and imports save under.</summary>
        public int InterfaceUserID { get; set; }
        /// <summary>From which date a reservation's deposit is due.</summary>
        public int DepositDateType { get; set; }

        /// <summary>
        /// Never returns null: with no venue row, every property keeps its default,
        /// ContactDatabaseName included.
        /// </summary>
        public static SdlVenue LoadActive()
        {
            SdlVenue _venue = new SdlVenue();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT TOP 1 VenueID,AccountID,ContactDatabaseName,VoucherHeader,VoucherHeaderNonTax,VoucherHeaderZeroTax,GiftVoucherExpenseTypeID,MiscellaneousFees,BirdFeeExpenseTypeID,AllocateSupervisorPaymentsToWaiter,DefaultRateNameID,ESDDeviceID,DefaultTitleID,InterfaceUserID,DepositDateType,Name FROM SdlVenues ORDER BY VenueID", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        if (_reader.Read())
                        {
                            // The indexes follow the SELECT column order, with Name last at 15;
                            // adding a column means renumbering these reads.
                            _venue.VenueID = database.SQLGetId(_reader, 0);
                            _venue.AccountID = database.SQLGetId(_reader, 1);
                            // A NULL contact database name keeps the default set on the property.
                            if (!_reader.IsDBNull(2))
                                _venue.ContactDatabaseName = database.SQLGetString(_reader, 2);
                            _venue.VoucherHeader = database.SQLGetId(_reader, 3);
                            _venue.VoucherHeaderNonTax = database.SQLGetId(_reader, 4);
                            _venue.VoucherHeaderZeroTax = database.SQLGetId(_reader, 5);
                            _venue.GiftVoucherExpenseTypeID = database.SQLGetId(_reader, 6);
                            _venue.MiscellaneousFees = database.SQLGetId(_reader, 7);
                            _venue.BirdFeeExpenseTypeID = database.SQLGetId(_reader, 8);
                            _venue.AllocateSupervisorPaymentsToWaiter = database.SQLGetBoolean(_reader, 9);
                            _venue.DefaultRateNameID = database.SQLGetId(_reader, 10);
                            _venue.ESDDeviceID = database.SQLGetId(_reader, 11);
                            _venue.DefaultTitleID = database.SQLGetId(_reader, 12);
                            _venue.InterfaceUserID = database.SQLGetId(_reader, 13);
                            _venue.DepositDateType = database.SQLGetId(_reader, 14);
                            _venue.Name = database.SQLGetString(_reader, 15);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the venue", e);
            }
            return _venue;
        }

        /// <summary>
        /// The active reservations other than pReservationID that have the product (room) over part
        /// of the stay from pArrive to pDepart; the times ("HH:mm", or "" for none) are those of the
        /// day of arrival and departure. Reservations in temporary storage do not hold their room.
        /// </summary>
        public int CountReservationsOnProduct(DateTime pArrive, DateTime pDepart, string pArriveTime, string pDepartTime, int pProductID, int pReservationID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                // Two stays overlap when the other one arrives before this departure and departs
                // after this arrival. The tests are strict, so a stay ending at 10:00 and one
                // starting at 10:00 do not collide.
                database.CreateCommand("SELECT COUNT(*) FROM SdReservations WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                    " AND IsTempStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND ProductID=@ProductID AND ReservationID<>@ReservationID AND DateArrival<@Depart AND DateDepart>@Arrive", null);
                database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                database.AddParameter("@ReservationID", DbType.Int32, pReservationID, ParameterDirection.Input);
                // With a time, only the date part of pArrive is kept and the time is added:
                // "14:00" turns any time on the arrival day into 14:00 that day. An empty time
                // keeps pArrive as given. A time that TimeSpan.Parse cannot read throws.
                database.AddParameter("@Arrive", DbType.DateTime, string.IsNullOrEmpty(pArriveTime) ? pArrive : pArrive.Date + TimeSpan.Parse(pArriveTime), ParameterDirection.Input);
                database.AddParameter("@Depart", DbType.DateTime, string.IsNullOrEmpty(pDepartTime) ? pDepart : pDepart.Date + TimeSpan.Parse(pDepartTime), ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    // COUNT(*) always returns one row, so the 0 fallback applies only when no row
                    // is read.
                    return _reader.Read() ? database.SQLGetId(_reader, 0) : 0;
                }
            }
        }
    }
}
