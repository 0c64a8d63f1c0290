using System;
using System.Globalization;
using SdlBase;
using SdlBase.SemperWCF;

namespace DorraVan
{
    public partial class BookmarkClass
    {
        /// <summary>
        /// Whether an account debtor's invoice is left off the statement on its balance: a Current
        /// statement shows only what is still owed, so a settled invoice is left off.
        /// </summary>
        private bool mayNotShow(decimal pBalance, SulWordStatementClass.StatementType pStatementType)
        {
            return pStatementType == SulWordStatementClass.StatementType.Current && pBalance == 0;
        }

        /// <summary>
        /// Whether a dated line is left off the statement. A Current statement leaves off what is
        /// dated after its end date, and expenses whose credit note has been paid; a Period
        /// statement leaves off what is dated outside its start and end dates.
        /// </summary>
        private bool mayNotShow(DateTime pDate, DateTime pStartDate, DateTime pEndDate, bool pCreditNotePaid, SulWordStatementClass.StatementType pStatementType)
        {
            if (pStatementType == SulWordStatementClass.StatementType.Current)
            {
                return pCreditNotePaid || pDate.Date > pEndDate.Date;
            }
            return pDate.Date < pStartDate.Date || pDate.Date > pEndDate.Date;
        }

        /// <summary>
        /// Writes the link to pay the statement online at the "PaymentLink" bookmark: the venue's
        /// payment address with the account, contact and reservation paid for and the amount due.
        /// Nothing is written when the venue has no payment address or nothing is due; the result
        /// tells whether the link was written.
        /// </summary>
        private bool addHyperlinks(Microsoft.Office.Interop.Word.Application pWordApp, SdhReservation pRes, decimal pBalance, int pAccountID, int pContactID)
        {
            string lAddress = SdlDB.DBServer.GetActiveVenue().PaymentAddress;
            if (string.IsNullOrEmpty(lAddress) || pBalance <= 0) { return false; }
            foreach (Microsoft.Office.Interop.Word.Bookmark lBookmark in pWordApp.ActiveDocument.Bookmarks)
            {
                if (lBookmark.Name == "PaymentLink")
                {
                    lBookmark.Select();
                    pWordApp.Selection.InsertAfter(lAddress + "?account=" + pAccountID + "&contact=" + pContactID + "&reservation=" + (pRes == null ? -1 : pRes.ReservationID)
                        + "&amount=" + pBalance.ToString("0.00", CultureInfo.InvariantCulture));
                    return true;
                }
            }
            return false;
        }
    }
}
