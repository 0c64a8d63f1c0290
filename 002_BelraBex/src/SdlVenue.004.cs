using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlVenue
    {
        /// <summary>The title of a contact saved without one.</summary>
        public int DefaultTitleID { get; set; }
        /// <summary>The user the interfaces and imports save under.</summary>
        public int InterfaceUserID { get; set; }
        /// <summary>From which date a reservation's deposit is due.</summary>
        public int DepositDateType { get; set; }

        /// <summary>
        /// The active reservations other than pReservationID that have the product (room) over part
        /// of the stay from pArrive to pDepart; the times ("HH:mm", or "" for none) are those of the
        /// day of arrival and departure.
        /// </summary>
        public int CountReservationsOnProduct(DateTime pArrive, DateTime pDepart, string pArriveTime, string pDepartTime, int pProductID, int pReservationID)
        {
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT COUNT(*) FROM SdReservations WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                    " AND ProductID=@ProductID AND ReservationID<>@ReservationID AND DateArrival<@Depart AND DateDepart>@Arrive", null);
                database.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                database.AddParameter("@ReservationID", DbType.Int32, pReservationID, ParameterDirection.Input);
                database.AddParameter("@Arrive", DbType.DateTime, string.IsNullOrEmpty(pArriveTime) ? pArrive : pArrive.Date + TimeSpan.Parse(pArriveTime), ParameterDirection.Input);
                database.AddParameter("@Depart", DbType.DateTime, string.IsNullOrEmpty(pDepartTime) ? pDepart : pDepart.Date + TimeSpan.Parse(pDepartTime), ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return _reader.Read() ? database.SQLGetId(_reader, 0) : 0;
                }
            }
        }
    }
}
