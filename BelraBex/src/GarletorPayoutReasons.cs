/*
 * Reads the active payout reasons from GarletorPayoutReasons into a fresh list of
 * GarletorPayoutReason objects, one per row.
 */
using DatabaseHandlers.DatabaseInterface;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace BelraBex
{
    public class GarletorPayoutReasons
    {
        public static List<GarletorPayoutReason> GetPayoutReasons()
        {
            List<GarletorPayoutReason> _reasons = new List<GarletorPayoutReason>();
            try
            {
                // Only rows whose IsActive matches the database's boolean form of true are
                // selected, so inactive reasons never reach the list.
                string _sql = " SELECT  PayoutID,Reason,IsActive FROM GarletorPayoutReasons  WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true);
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            // Each row fills a new object by column position, so the SELECT order
                            // PayoutID, Reason, IsActive must match indexes 0 to 2.
                            GarletorPayoutReason _payout = new GarletorPayoutReason();
                            _payout.PayoutID = database.SQLGetId(_reader, 0);
                            _payout.Reason = database.SQLGetString(_reader, 1);
                            _payout.IsActive = database.SQLGetBoolean(_reader, 2);
                            _reasons.Add(_payout);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure discards the partly filled list; with no rows the empty list is
                // returned.
                throw new Exception("Could not load payout reasons", e);
            }
            return _reasons;
        }
    }
}
