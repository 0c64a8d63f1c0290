using System;

namespace SdlBase.LordaliaWCF
{
    /// <summary>The contract's enumerations under the name the LordaliaWCF code uses.</summary>
    public class Enums : SdlBase.Enums.SdlEnums
    {
        /// <summary>The guest documents made as HTML.</summary>
        public enum HTMLDocType { Deposit, TaxInvoice, CashInvoice, ProForma, CashProforma, Quotation, Waitlist, DebtorProforma, DebtorInvoice }

        /// <summary>The application the desktop runs as (SdlDB.CurrentApp).</summary>
        public enum AppEnum { HOTEL, CONFERENCE }

        /// <summary>What a transaction layout is made for.</summary>
        public enum TransactionViewConsts { HTML }
    }
}
