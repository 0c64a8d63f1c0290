using System;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The venue's settings, one row of SdlVenues.</summary>
    public partial class SdlVenue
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

        public static SdlVenue LoadActive()
        {
            SdlVenue _venue = new SdlVenue();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT TOP 1 VenueID,Name,AccountID,ContactDatabaseName,VoucherHeader,VoucherHeaderNonTax,VoucherHeaderZeroTax,GiftVoucherExpenseTypeID,MiscellaneousFees,BirdFeeExpenseTypeID,AllocateSupervisorPaymentsToWaiter,DefaultRateNameID,ESDDeviceID,DefaultTitleID,InterfaceUserID,DepositDateType FROM SdlVenues ORDER BY VenueID", null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        if (_reader.Read())
                        {
                            _venue.VenueID = database.SQLGetId(_reader, 0);
                            _venue.Name = database.SQLGetString(_reader, 1);
                            _venue.AccountID = database.SQLGetId(_reader, 2);
                            if (!_reader.IsDBNull(3))
                                _venue.ContactDatabaseName = database.SQLGetString(_reader, 3);
                            _venue.VoucherHeader = database.SQLGetId(_reader, 4);
                            _venue.VoucherHeaderNonTax = database.SQLGetId(_reader, 5);
                            _venue.VoucherHeaderZeroTax = database.SQLGetId(_reader, 6);
                            _venue.GiftVoucherExpenseTypeID = database.SQLGetId(_reader, 7);
                            _venue.MiscellaneousFees = database.SQLGetId(_reader, 8);
                            _venue.BirdFeeExpenseTypeID = database.SQLGetId(_reader, 9);
                            _venue.AllocateSupervisorPaymentsToWaiter = database.SQLGetBoolean(_reader, 10);
                            _venue.DefaultRateNameID = database.SQLGetId(_reader, 11);
                            _venue.ESDDeviceID = database.SQLGetId(_reader, 12);
                            _venue.DefaultTitleID = database.SQLGetId(_reader, 13);
                            _venue.InterfaceUserID = database.SQLGetId(_reader, 14);
                            _venue.DepositDateType = database.SQLGetId(_reader, 15);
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
    }
}
