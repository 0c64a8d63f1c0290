using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A reservation with its agent, group name and deposit.</summary>
    public class SdhReservation : SemperWCF.SdhReservation
    {
        public int AgentID { get; set; }
        public string GroupName { get; set; }
        public DateTime DepositDate { get; set; }
        public decimal DepositAmount { get; set; }
    }
}
