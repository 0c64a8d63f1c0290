using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A reservation with its agent, booker and payer, group name and deposit.</summary>
    public class SdhReservation : SemperWCF.SdhReservation
    {
        public int AgentID { get; set; }
        public int BookedByContactID { get; set; }
        public int PaymentContactID { get; set; }
        public string GroupName { get; set; }
        public DateTime DepositDate { get; set; }
        public decimal DepositAmount { get; set; }
    }
}
