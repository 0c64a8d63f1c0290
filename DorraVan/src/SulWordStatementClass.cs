using System;

namespace DorraVan
{
    public class SulWordStatementClass
    {
        /// <summary>
        /// Current: what the debtor owes now, up to the end date. Period: what happened between the
        /// start and end dates, with the allocations and the commissions paid.
        /// </summary>
        public enum StatementType { Current, Period }
    }
}
