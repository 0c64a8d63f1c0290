/*
 * Data holder that extends the service's venue record with what document printing reads: the work
 * address and numbers, headings and messages, banking details and two cancellation texts. The
 * three switch groups at the end list the same nine document kinds in the same order: deposit, pro
 * forma, quotation, invoice, casual invoice, casual pro forma, debtor pro forma, debtor invoice,
 * waitlist. A new document kind therefore needs one property in each group. There is no logic
 * here, only values set by the code that fills it.
 */
using System;
using System.Collections.Generic;

namespace SdlBase.LordaliaWCF
{
    /// <summary>
    /// The active venue's settings with what its documents print: the work address and numbers,
    /// each document type's heading and message, the banking details and cancellation policies, and
    /// per type the switches that show the banking details, the cancellation policy and the package
    /// details.
    /// </summary>
    public class SdlVenueInfo : SemperWCF.SdlVenueInfo
    {
        public string AddressWorkAddress { get; set; }
        public string AddressWorkCity { get; set; }
        public string AddressWorkProv { get; set; }
        public string AddressWorkCode { get; set; }
        /// <summary>
        /// Stores a country id, as the other CntryID fields do, not a country name.
        /// </summary>
        public int AddressWorkCntryID { get; set; }
        public string CompanyRegNumber { get; set; }
        public string VATRegNo { get; set; }
        public string TelBusiness { get; set; }
        public string TelFax { get; set; }
        public string EmailManager { get; set; }
        public string WebSite { get; set; }
        /// <summary>
        /// Refers to the logo image by id; the image data itself is not held here.
        /// </summary>
        public int LogoImageID { get; set; }

        /// <summary>
        /// Headings exist for only five document kinds; the casual and debtor kinds have no heading
        /// property of their own.
        /// </summary>
        public string DepositHeader { get; set; }
        public string InvoiceHeader { get; set; }
        public string ProFormaHeader { get; set; }
        public string WaitlistHeader { get; set; }
        public string QuotationHeader { get; set; }

        /// <summary>
        /// Messages cover the same five kinds as the headings.
        /// </summary>
        public string InvoiceMessage { get; set; }
        public string ProFormaMessage { get; set; }
        /// <summary>#amount# and #date# in it become the reservation's deposit amount and due date.</summary>
        public string DepositMessage { get; set; }
        public string WaitlistMessage { get; set; }
        public string QuotationMessage { get; set; }
        public string CancellationPolicy { get; set; }
        /// <summary>
        /// A second cancellation text, kept apart from CancellationPolicy.
        /// </summary>
        public string CancellationPolicyConference { get; set; }

        public string BankAccountHolder { get; set; }
        public string BankName { get; set; }
        public string BankBranchName { get; set; }
        public string BankBranchCode { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankSwiftCode { get; set; }

        /// <summary>Whether documents summarise a package's rows.</summary>
        public bool InvoiceSummarisePackages { get; set; }
        public bool InvoiceSummarisePackagesByDay { get; set; }

        /// <summary>
        /// The banking switches set the order of the nine kinds that the cancel and package groups
        /// repeat.
        /// </summary>
        public bool DepositBanking { get; set; }
        public bool ProFormaBanking { get; set; }
        public bool QuotationBanking { get; set; }
        public bool InvoiceBanking { get; set; }
        public bool CasualInvoiceBanking { get; set; }
        public bool CasualProformaBanking { get; set; }
        public bool DebtorProformaBanking { get; set; }
        public bool DebtorInvoiceBanking { get; set; }
        public bool WaitlistBanking { get; set; }

        /// <summary>
        /// Same nine kinds, in the same order as the banking switches above.
        /// </summary>
        public bool DepositCancel { get; set; }
        public bool ProFormaCancel { get; set; }
        public bool QuotationCancel { get; set; }
        public bool InvoiceCancel { get; set; }
        public bool CasualInvoiceCancel { get; set; }
        public bool CasualProformaCancel { get; set; }
        public bool DebtorProformaCancel { get; set; }
        public bool DebtorInvoiceCancel { get; set; }
        public bool WaitlistCancel { get; set; }

        /// <summary>
        /// Same nine kinds again; each is independent of the banking and cancel switch for that
        /// kind.
        /// </summary>
        public bool DepositPackage { get; set; }
        public bool ProFormaPackage { get; set; }
        public bool QuotationPackage { get; set; }
        public bool InvoicePackage { get; set; }
        public bool CasualInvoicePackage { get; set; }
        public bool CasualProformaPackage { get; set; }
        public bool DebtorProformaPackage { get; set; }
        public bool DebtorInvoicePackage { get; set; }
        public bool WaitlistPackage { get; set; }
    }
}
