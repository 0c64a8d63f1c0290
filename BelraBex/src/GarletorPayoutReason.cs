/*
 * Holds one payout reason; a new instance starts with PayoutID -1, an empty Reason and IsActive
 * true until a loader overwrites them.
 */
using DatabaseHandlers.DatabaseInterface;
using System;
using System.Data.Common;

namespace BelraBex
{
    public class GarletorPayoutReason
    {
        public int PayoutID { get; set; }
        public string Reason { get; set; }
        public bool IsActive { get; set; }

        public GarletorPayoutReason()
        {
            initialize();
        }

        private void initialize()
        {
            PayoutID = -1;
            Reason = String.Empty;
            IsActive = true;
        }
    }
}
