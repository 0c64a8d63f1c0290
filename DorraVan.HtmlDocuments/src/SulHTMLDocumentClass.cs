/*
 * Builds a venue-branded HTML statement of a reservation's charges and payments, then saves it to
 * the report Temp folder and either emails it or opens it. The constructor fills every field
 * first: venue, reservation, contact, display rows and document type. Only then does it call
 * getInvoiceText, which reads those fields and adds the banking, cancellation and package-detail
 * text only where the three mayShow methods allow it for the document type. Customer and account
 * text is passed through htmlText. Venue settings and messages are inserted as stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using SdlBase;
using SdlBase.LordaliaWCF;

namespace DorraVan
{
    /// <summary>
    /// Builds one guest document (deposit, invoice, pro forma, quotation, waitlist) as HTML in the
    /// constructor, writes it to the report Temp folder, then emails it or opens it in Internet
    /// Explorer. All work happens in the constructor, so creating an instance has side effects on
    /// disk and may start a process.
    /// </summary>
    public class SulHTMLDocumentClass
    {
        /// <summary>
        /// Printed as the invoice number only for the two invoice types. For any type, a positive
        /// value makes the document use the stored invoice issue date instead of today.
        /// </summary>
        private int mInvoiceID;
        private bool mIsGuest;
        /// <summary>
        /// Display rows from the layout loader. When null, the line table is empty and both totals
        /// stay at zero.
        /// </summary>
        private List<SdhTransaction.sTransDispInfo> mTrans = null;
        private SdhReservation mRes = null;
        /// <summary>
        /// When set, the adult, child and room counts sum over this list instead of using mRes
        /// alone.
        /// </summary>
        private List<SdhReservation> mReses = null;

        /// <summary>
        /// Picks the heading text, the reference line, the closing message and which optional
        /// sections appear.
        /// </summary>
        private SdlBase.LordaliaWCF.Enums.HTMLDocType mHTMLDocType;
        /// <summary>
        /// Loaded first in the constructor. The header switch and getInvoiceText both read it, so
        /// it must be set before either runs.
        /// </summary>
        private SdlBase.LordaliaWCF.SdlVenueInfo mActiveVenue;

        /// <summary>
        /// pTrans holds the raw transactions. The layout loader turns them into display rows, and
        /// pDoSort is passed straight through to it.
        /// </summary>
        public SulHTMLDocumentClass(SdlBase.LordaliaWCF.Enums.HTMLDocType pHTMLDocType, int pInvoiceID, SdhReservation pRes, List<SdhReservation> pReses, List<SdhTransaction> pTrans,
            SdlContact pContact, SdlBase.LordaliaWCF.SdlAccount pAccount, bool pIsEmail, bool pIsGuest, bool pDoSort = true)
        {
            string lHeader = string.Empty;

            mActiveVenue = SdlDB.DBServer.GetActiveVenue();

            // Cash documents ignore the passed reservation and load one with no arguments, so mRes
            // must not be assumed to be the caller's reservation for these types.
            if (pHTMLDocType == Enums.HTMLDocType.CashInvoice || pHTMLDocType == Enums.HTMLDocType.CashProforma)
            {
                mRes = SdlDB.DBServer.LoadReservation();
            }
            else
            {
                mRes = pRes;
            }

            // When a billing account is given, the contact is replaced by one derived from the
            // reservation, so a contact passed by the caller is discarded in this branch.
            if (pAccount != null && pAccount.accountID > 0)
            {
                if (pContact == null)
                {
                    // Ensures pContact is non-null before the branch below; every path in this
                    // block reassigns it anyway.
                    pContact = SdlDB.DBServer.LoadContact(-1);
                }

                if (mRes != null)
                {
                    // An account that matches the reservation's other account prints the booker;
                    // an agent account prints the payment contact; any other account falls back to
                    // its own default contact.
                    if (mRes.OtherAccID == pAccount.accountID)
                    {
                        pContact = SdlDB.DBServer.LoadContact(mRes.BookedByContactID);
                    }
                    else if (mRes.AgentID == pAccount.accountID)
                    {
                        pContact = SdlDB.DBServer.LoadContact(mRes.PaymentContactID);
                    }
                    else
                    {
                        pContact = SdlDB.DBServer.LoadContact(pAccount.defaultContactID);
                    }
                }
                else
                {
                    pContact = SdlDB.DBServer.LoadContact(pAccount.defaultContactID);
                }
            }

            mIsGuest = pIsGuest;

            mReses = pReses;
            mInvoiceID = pInvoiceID;
            mHTMLDocType = pHTMLDocType;

            // The conference application has its own transaction layout loader, but both give the
            // same display row type, so the rendering below does not depend on the application.
            if (SdlDB.CurrentApp == SdlBase.LordaliaWCF.Enums.AppEnum.CONFERENCE)
            {
                // The loader receives mRes after the cash branch has set it, so for cash types it
                // sees the reservation loaded with no arguments, not pRes.
                ConfTransactionLayout lLayout = SdlDB.DBServer.LoadConfTransactionLayout(SdlBase.LordaliaWCF.Enums.TransactionViewConsts.HTML, mRes, pTrans, pHTMLDocType, pDoSort);
                mTrans = lLayout.Transactions;
            }
            else
            {
                SdhTransactionLayout lLayout = SdlDB.DBServer.LoadTransactionLayout(SdlBase.LordaliaWCF.Enums.TransactionViewConsts.HTML, mRes, pTrans, pHTMLDocType, pDoSort);

                mTrans = lLayout.Transactions;
            }

            // Types with no case here, such as the debtor types, get an empty heading line in the
            // document.
            lHeader = string.Empty;
            // Cash types share the heading of their non-cash counterpart. For example, CashInvoice
            // uses InvoiceHeader just as TaxInvoice does.
            switch (mHTMLDocType)
            {
                case Enums.HTMLDocType.Deposit:
                    lHeader = mActiveVenue.DepositHeader;
                    break;
                case Enums.HTMLDocType.TaxInvoice:
                case Enums.HTMLDocType.CashInvoice:
                    lHeader = mActiveVenue.InvoiceHeader;
                    break;
                case Enums.HTMLDocType.ProForma:
                case Enums.HTMLDocType.CashProforma:
                    lHeader = mActiveVenue.ProFormaHeader;
                    break;
                case Enums.HTMLDocType.Waitlist:
                    lHeader = mActiveVenue.WaitlistHeader;
                    break;
                case Enums.HTMLDocType.Quotation:
                    lHeader = mActiveVenue.QuotationHeader;
                    break;
                default:
                    break;
            }

            // The title element is left empty, and all visible content comes from getInvoiceText.
            string lFileText = "<html style=\"margin:30px\">\n<head>\n<title>\n";
            lFileText += "</title>\n";
            lFileText += "</head>\n<body>\n";
            // The chosen heading is passed as docName and printed centred under the venue block.
            lFileText += getInvoiceText(lHeader, pContact, pAccount);
            lFileText += "</body>\n</html>";

            // Always true here, because the text always holds the html wrapper.
            if (lFileText != string.Empty)
            {
                // The file name holds the time to the second and a unique part, for example
                // 5_3_2024_14_7_9_<guid>.html, so a second document made in the same second gets a
                // file of its own.
                string lFilePath = SdlCache.GetReportPath() + "Temp" + "\\" +
                                   DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second + "_" + Guid.NewGuid().ToString("N");
                lFilePath += ".html";

                // If a file with this name already exists, nothing is written, sent or opened.
                if (!File.Exists(lFilePath))
                {
                    // The folder must exist before File.CreateText, which does not create missing
                    // directories.
                    if (!Directory.Exists(SdlCache.GetReportPath() + "Temp"))
                        Directory.CreateDirectory(SdlCache.GetReportPath() + "Temp");

                    // CreateText overwrites any existing file and writes UTF-8 text.
                    using (StreamWriter writer = File.CreateText(lFilePath))
                    {
                        writer.WriteLine(lFileText);
                    }

                    if (pIsEmail)
                    {
                        SdlContact lContact = pContact;

                        // Without a usable email address the email request falls back to opening
                        // the file in the browser, so the user still sees the document.
                        if (lContact != null && lContact.EmailAddress != null && lContact.EmailAddress != "")
                        {
                            // The email body is plain text that greets the contact by SdlCache's
                            // display name.
                            string lEmailBody = "Dear " + SdlCache.DisplayName(lContact) + ",\n\n" +
                                                "Please review the attached file(s).";

                            // The contact's address is the only recipient, and the saved HTML file
                            // is the only attachment.
                            string[] lToRecipients = { lContact.EmailAddress };
                            string[] lAttachments = { lFilePath };

                            SdlMapiEmail email = new SdlMapiEmail();
                            email.sendClient(lEmailBody, lToRecipients, null, null, lAttachments);
                        }
                        else
                        {
                            // The file path is passed as the argument to iexplore.exe.
                            Process.Start("iexplore.exe", lFilePath);
                        }
                    }
                    else
                    {
                        Process.Start("iexplore.exe", lFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the body markup. It relies on mRes being non-null for all but cash documents, and
        /// for the transaction table header it reads mRes even for cash types only after the cash
        /// check short-circuits.
        /// </summary>
        private string getInvoiceText(string docName, SdlContact contact, SdlBase.LordaliaWCF.SdlAccount account)
        {
            // lFirst and lChargesPrinted together make sure only one blank separator row goes between
            // charges and payments, and only when charges were printed.
            bool lFirst = true;
            bool lChargesPrinted = false;

            // The same seven widths are used in the heading, line and total tables, so the three
            // separate tables line up column by column. Together they add up to 100%.
            string lColumnWidth1 = "width=10%";
            string lColumnWidth2 = "width=30%";
            string lColumnWidth3 = "width=20%";
            string lColumnWidth4 = "width=10%";
            string lColumnWidth5 = "width=10%";
            string lColumnWidth6 = "width=10%";
            string lColumnWidth7 = "width=10%";

            string lFileText = string.Empty;
            string lVenueAddStr = string.Empty;
            // Both totals build up across the charge loop and the payment loop.
            decimal lTotalTax = 0;
            decimal lTotalAmount = 0;
            // These hold the values for the current group row only and are overwritten on each
            // one.
            string lGuestName = "";
            string lMainGuestResID = "";

            // The logo must be written to disk before the markup refers to it, because the IMG tag
            // points at the local file path, not at embedded data.
            if (mActiveVenue.LogoImageID > 0)
            {
                if (!Directory.Exists(SdlCache.GetReportPath() + "Temp"))
                    Directory.CreateDirectory(SdlCache.GetReportPath() + "Temp");

                // The bitmap is disposed straight after it is saved, so nothing else holds the
                // image.
                Bitmap lBitmap = SdlDB.DBServer.LoadImage(mActiveVenue.LogoImageID).Image;
                // Each document overwrites the same Logo.bmp, so all documents share one logo
                // file in Temp.
                lBitmap.Save(SdlCache.GetReportPath() + "Temp" + "\\" + "Logo.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                lBitmap.Dispose();
            }

            lVenueAddStr = mActiveVenue.AddressWorkAddress;
            // Flattens the multi-line address to one line, for example "1 Main Rd\r\nTown" becomes
            // "1 Main Rd, Town".
            lVenueAddStr = lVenueAddStr.Replace("\n", ", ").Trim();
            lVenueAddStr = lVenueAddStr.Replace("\r", "").Trim();

            // The venue block has three columns. The left column holds the name and one nested
            // label/value table per row. The middle cell holds the logo. The right column holds
            // the address lines.
            lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td width=30%><b><big><big>" + mActiveVenue.Name + "</big></big></b></td>";
            // The logo cell spans six rows to match the six rows of venue details built below.
            lFileText += "<td width=40% rowspan=6>";
            if (mActiveVenue.LogoImageID > 0)
            {
                lFileText += "<IMG SRC=\"" + SdlCache.GetReportPath() + "Temp" + "\\" + "Logo.bmp\" WIDTH=265 HEIGHT=130 ALT=\"Logo\">";
            }
            lFileText += "</td>";
            lFileText += "<td width=30%, valign=\"bottom\", align=\"right\"><small>" + lVenueAddStr + "</small></td>";
            lFileText += "</tr>";

            lFileText += "<tr>";
            lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td width=30%><small>Reg :</small></td>";
            lFileText += "<td width=70%><small>" + mActiveVenue.CompanyRegNumber + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table></td>";
            lFileText += "<td align=right><small>" + mActiveVenue.AddressWorkCity + "</small></td>";
            lFileText += "</tr>";

            lFileText += "<tr>";
            lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            // The label uses the default tax name from SdlCache, so it matches the tax column
            // heading further down.
            lFileText += "<td width=30%><small>" + SdlCache.GetDefaultTaxName() + " :</small></small></td>";
            lFileText += "<td width=70%><small>" + mActiveVenue.VATRegNo + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table></td>";
            // The country is looked up by id through SdlCache, and its Name is printed after the
            // province.
            lFileText += "<td align=\"right\"><small>" + mActiveVenue.AddressWorkProv + ", " + SdlCache.CountryGet(mActiveVenue.AddressWorkCntryID).Name + "</small></td>";
            lFileText += "</tr>";

            lFileText += "<tr>";
            lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td width=30%><small>Tel :</small></td>";
            lFileText += "<td width=70%><small>" + mActiveVenue.TelBusiness + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table></td>";
            lFileText += "<td align=\"right\"><small>" + mActiveVenue.AddressWorkCode + "</small></td>";
            lFileText += "</tr>";

            lFileText += "<tr>";
            lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td width=30%><small>Fax :</small></td>";
            lFileText += "<td width=70%><small>" + mActiveVenue.TelFax + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table></td>";
            lFileText += "<td align=\"right\"><small>&nbsp</small></td>";
            lFileText += "</tr>";

            lFileText += "<tr>";
            lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td width=30%><small>Email :</small></td>";
            lFileText += "<td width=70%><small>" + mActiveVenue.EmailManager + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table></td>";
            lFileText += "<td align=\"right\"><small>" + mActiveVenue.WebSite + "</small></td>";
            lFileText += "</tr>";
            lFileText += "</table>";

            lFileText += "<hr>";
            // docName is empty for types that have no heading case, which leaves an empty centred
            // line.
            lFileText += "<b><center><big><big>" + docName + "</big></big></center></b>";

            // Cash sales print a fixed reference. Every other type reads mRes.ReservationID, so
            // mRes must be non-null for them.
            if (mHTMLDocType == Enums.HTMLDocType.CashInvoice || mHTMLDocType == Enums.HTMLDocType.CashProforma)
            {
                lFileText += "<center>Reference : Cash Sale</center>";
            }
            else
            {
                lFileText += "<center>Reference No. " + mRes.ReservationID.ToString() + "</center>";
            }

            // Only the two invoice types print the number, even though mInvoiceID also decides the
            // date line below for every type.
            if ((mHTMLDocType == Enums.HTMLDocType.TaxInvoice) || (mHTMLDocType == Enums.HTMLDocType.CashInvoice))
            {
                lFileText += "<center>Invoice No. " + mInvoiceID.ToString() + "</center>";
            }

            // An existing invoice prints its stored issue date; any other document is dated now.
            if (mInvoiceID > 0)
            {
                SdhInvoice lDBInvoice = SdlDB.DBServer.LoadInvoice();
                // The record is created first and then filled by reference from the invoice
                // number.
                SdlDB.DBServer.LoadInvoice1(ref lDBInvoice, mInvoiceID);

                // The pattern prints the full weekday, a two-digit day, the full month name and a
                // four-digit year, in the current culture.
                lFileText += "<br>" + lDBInvoice.IssueDate.ToString("dddd dd MMMM yyyy") + "<br><br>";
            }
            else
            {
                lFileText += "<br>" + DateTime.Now.ToString("dddd dd MMMM yyyy") + "<br><br>";
            }

            // The customer block and stay summary are only built for documents tied to a
            // reservation, so cash documents skip straight to the line table.
            if (mHTMLDocType != Enums.HTMLDocType.CashInvoice && mHTMLDocType != Enums.HTMLDocType.CashProforma)
            {
                string lContactAddStr = string.Empty;

                // Setting this to empty here does not affect the venue block, which was built
                // earlier.
                lVenueAddStr = string.Empty;
                // Placeholder contact and account are loaded so the fields below can be read
                // without null checks.
                if (contact == null)
                {
                    contact = SdlDB.DBServer.LoadContact(-1);
                }

                if (account == null)
                {
                    account = SdlDB.DBServer.LoadAccount(-1);
                }

                // A contact with no valid id takes its phone, fax and email from the account, so
                // the right-hand column still shows something.
                if (contact.ContactID <= 0)
                {
                    contact.TelNumberCell = account.cellNo;
                    contact.TelNumberWork = account.telNo;
                    contact.FaxNumberWork = account.faxNo;
                    contact.EmailAddress = account.emailAddress;
                }

                // A real account supplies the postal address; otherwise the contact's address is
                // used. The same rule picks the city, province and code lines below.
                if (account.accountID > 0)
                {
                    lContactAddStr = account.AddressPostalAddress;
                }
                else
                {
                    lContactAddStr = contact.AddressPostalAddress;
                }
                // AddressPostalAddress must not be null here, since Replace is called on it
                // directly.
                lContactAddStr = lContactAddStr.Replace("\n", ", ").Trim();
                lContactAddStr = lContactAddStr.Replace("\r", "").Trim();

                // The customer block has three columns: the name and address on the left, an empty
                // spacer, and the tax number, voucher and phone details on the right.
                lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Attention :</small></td>";
                // The attention name is fetched from the server by contact id, not taken from the
                // contact object's own fields.
                lFileText += "<td width=70%><small>" + htmlText(SdlDB.DBServer.GetContactTitleSurname(contact.ContactID)) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td width=45%></td>";

                lFileText += "<td width=25%><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";

                // The tax number appears only for a real account. Otherwise the cells stay empty
                // so the row keeps its shape.
                if (account.accountID > 0)
                {
                    lFileText += "<td width=30%><small>Tax No. :</small></td>";
                    lFileText += "<td width=70%><small>" + htmlText(account.VATRegNumber) + "</small></td>";
                }
                else
                {
                    lFileText += "<td width=30%></td>";
                    lFileText += "<td width=70%></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%></td>";
                // An empty account name prints an empty cell without calling htmlText.
                lFileText += "<td width=70%><small>" + (account.name == "" ? "" : htmlText(account.name)) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td></td>";

                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Voucher :</small></td>";
                // The voucher comes from mRes, which is why this block needs a reservation.
                lFileText += "<td width=70%><small>" + htmlText(mRes.Voucher) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";

                if (account.accountID > 0)
                {
                    lFileText += "<td width=30%><small>Guest :</small></td>";
                    // With a real account, the attention line may name the account's contact, so
                    // this line names the reservation's own guest by its ContactID.
                    lFileText += "<td width=70%><small>" + htmlText(SdlDB.DBServer.GetContactTitleSurname(mRes.ContactID)) + "</small></td>";
                }
                else
                {
                    lFileText += "<td width=30%></td>";
                    lFileText += "<td width=70%></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td></td>";

                lFileText += "<td></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Address :</small></td>";
                // The address was flattened to one comma-separated line above, so it fits in a
                // single cell.
                lFileText += "<td width=70%><small>" + htmlText(lContactAddStr) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td></td>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Tel :</small></td>";
                // For a contact with no valid id, the phone, fax and email shown here are the
                // account values copied in earlier.
                lFileText += "<td width=70%><small>" + htmlText(contact.TelNumberWork) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%></td>";

                // When there is no address line, the city, province and code lines print a blank
                // cell so the rows keep their height.
                if (lContactAddStr == "" && lContactAddStr == "")
                    lFileText += "<td width=70%><small>&nbsp</small></td>";
                else
                {
                    // Follows the same account-or-contact rule that chose the address line.
                    if (account.accountID > 0)
                        lFileText += "<td width=70%><small>" + htmlText(account.AddressPostalCity) + "</small></td>";
                    else
                        lFileText += "<td width=70%><small>" + htmlText(contact.AddressPostalCity) + "</small></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "<td></td>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Fax :</small></td>";
                lFileText += "<td width=70%><small>" + htmlText(contact.FaxNumberWork) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%></td>";
                if (lContactAddStr == "" && lContactAddStr == "")
                    lFileText += "<td width=70%><small>&nbsp</small></td>";
                else
                {
                    // The province and country are joined with a comma. Both come from the same
                    // source as the address.
                    if (account.accountID > 0)
                        lFileText += "<td width=70%><small>" + htmlText(account.AddressPostalProv) + ", " + htmlText(account.AddressPostalCntry) + "</small></td>";
                    else
                        lFileText += "<td width=70%><small>" + htmlText(contact.AddressPostalProv) + ", " + htmlText(contact.AddressPostalCntry) + "</small></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "<td></td>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Cell :</small></td>";
                lFileText += "<td width=70%><small>" + htmlText(contact.TelNumberCell) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%></td>";
                if (lContactAddStr == "" && lContactAddStr == "")
                    lFileText += "<td width=70%><small>&nbsp</small></td>";
                else
                {
                    if (account.accountID > 0)
                        lFileText += "<td width=70%><small>" + htmlText(account.AddressPostalCode) + "</small></td>";
                    else
                        lFileText += "<td width=70%><small>" + htmlText(contact.AddressPostalCode) + "</small></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "<td></td>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=30%><small>Email :</small></td>";
                lFileText += "<td width=70%><small>" + htmlText(contact.EmailAddress) + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";
                lFileText += "</table>";

                lFileText += "<br>";
                // The group name is shown only when the reservation belongs to a group folio.
                if (mRes.GroupReservationFolio > 0)
                {
                    lFileText += "Group Name : " + htmlText(mRes.GroupName) + "<br>";
                }

                if (mHTMLDocType == Enums.HTMLDocType.Deposit)
                {
                    // The status description comes from SdlCache, and only deposit documents print
                    // it.
                    lFileText += "Status : " + SdlCache.GetReservationStatus(mRes.ReservationStatusID).Description + "<br>";
                }

                lFileText += "<br>";
                lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=50%><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=40%><small>Arrival Date :</small></td>";

                // For a group, the stay spans the earliest arrival and the latest departure of all
                // its reservations; for a single booking the service is expected to return null.
                List<SdhReservation> lGroupRess = SdlDB.DBServer.GetGroupReservations(mRes.GroupReservationFolio);
                // For example, a group whose reservations arrive on the 3rd and 5th and leave on
                // the 7th and 9th shows the 3rd to the 9th, which is 6 nights.
                DateTime lDateArrival = (lGroupRess == null) ? mRes.DateArrival : lGroupRess.OrderBy(a => a.DateArrival).First().DateArrival;
                DateTime lDateDeparture = (lGroupRess == null) ? mRes.DateDeparture : lGroupRess.OrderByDescending(a => a.DateDeparture).First().DateDeparture;

                lFileText += "<td width=60%><small>" + lDateArrival.ToString("dddd dd MMMM yyyy") + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td width=25%><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=70%><small>No of Nights :</small></td>";
                // Nights are whole days between the dates, for example arrival on the 3rd and
                // departure on the 7th gives 4.
                lFileText += "<td width=30%><small>" + (lDateDeparture - lDateArrival).Days.ToString() + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td width=25%><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=70%><small>No of Adults :</small></td>";
                // When a reservation list is passed, guests and room count sum over it; otherwise
                // they come from the single reservation and the room count is 1.
                if (mReses != null)
                {
                    int lAdults = 0;
                    foreach (SdhReservation lRes in mReses)
                    {
                        lAdults += lRes.Adults;
                    }
                    lFileText += "<td width=30%><small>" + lAdults.ToString() + "</small></td>";
                }
                else
                {
                    lFileText += "<td width=30%><small>" + mRes.Adults.ToString() + "</small></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";
                lFileText += "</tr>";

                lFileText += "<tr>";
                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=40%><small>Departure Date :</small></td>";
                lFileText += "<td width=60%><small>" + lDateDeparture.ToString("dddd dd MMMM yyyy") + "</small></td>";
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=70%><small>No of Rooms :</small></td>";

                // The room count is the number of reservations in the list, so three reservations
                // print 3.
                if (mReses != null)
                {
                    lFileText += "<td width=30%><small>" + mReses.Count.ToString() + "</small></td>";
                }
                else
                {
                    lFileText += "<td width=30%><small>1</small></td>";
                }

                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "<td><table border=0, width=100%, align=center, cellspacing=0>";
                lFileText += "<tr>";
                lFileText += "<td width=70%><small>No of Children :</small></td>";
                if (mReses != null)
                {
                    int lChildren = 0;
                    foreach (SdhReservation lRes in mReses)
                    {
                        // Children are the sum of the three child categories.
                        lChildren += lRes.Child1 + lRes.Child2 + lRes.Child3;
                    }
                    lFileText += "<td width=30%><small>" + lChildren.ToString() + "</small></td>";
                }
                else
                {
                    // For example, Child1 = 1, Child2 = 1 and Child3 = 0 print 2.
                    lFileText += "<td width=30%><small>" + (mRes.Child1 + mRes.Child2 + mRes.Child3).ToString() + "</small></td>";
                }
                lFileText += "</tr>";
                lFileText += "</table></td>";

                lFileText += "</tr>";
                lFileText += "</table>";
            }

            //RES DETAILS
            lFileText += "<br>";
            // The column headings sit in their own table above the rule. They line up with the
            // rows only because the same widths are used in both tables.
            lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<thead>";
            lFileText += "<tr>";
            lFileText += "<td " + lColumnWidth1 + " valign=middle><b><small>Date</small></b></td>";
            lFileText += "<td " + lColumnWidth2 + " valign=middle><b><small>Description</small></b></td>";
            // The guest column shows per-line guests only for group reservations that are not cash
            // sales.
            if (mHTMLDocType != Enums.HTMLDocType.CashInvoice && mHTMLDocType != Enums.HTMLDocType.CashProforma && mRes.GroupReservationFolio > 0)
            {
                lFileText += "<td " + lColumnWidth3 + " valign=middle><b><small>Guest Details</small></b></td>";
            }
            else
            {
                lFileText += "<td " + lColumnWidth3 + " valign=middle><b><small>&nbsp</small></b></td>";
            }

            lFileText += "<td " + lColumnWidth4 + " valign=\"middle\", align=\"center\"><b><small>Quantity</small></b></td>";
            lFileText += "<td " + lColumnWidth5 + " valign=\"middle\", align=\"right\"><b><small>Unit Price</small></b></td>";
            lFileText += "<td " + lColumnWidth6 + " valign=\"middle\", align=\"right\"><b><small>" + SdlCache.GetDefaultTaxName() + "</small></b></td>";
            lFileText += "<td " + lColumnWidth7 + " valign=\"middle\", align=\"right\"><b><small>Amount</small></b></td>";
            lFileText += "</tr>";
            lFileText += "</thead>";
            lFileText += "</table>";

            lFileText += "<hr>";
            lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
            // The line table is always opened and closed, so the markup stays balanced when there
            // are no rows.
            if (mTrans != null)
            {
                // Starts false so that, with summarising on, the first package row can show the
                // package text.
                bool lInPackage = false;
                //Commodity
                foreach (SdhTransaction.sTransDispInfo record in mTrans)
                {
                    // This first pass prints charges, meaning rows with a product or levy id. All
                    // charges therefore come before any payments, whatever their order in mTrans.
                    if (record.mProductID > 0 || record.mLevyID > 0)
                    {
                        lFileText += "<tbody>";
                        lFileText += "<tr>";
                        // The short date strings come ready-made from the layout rows and are
                        // printed as they are.
                        lFileText += "<td " + lColumnWidth1 + " valign=top><small>" + record.mDateEffectiveShort + "</small></td>";

                        // The plain description is used unless package details may be shown for
                        // this type and the row belongs to a package, which is marked by a package
                        // id that is not negative. With summarising on, only the first row of a
                        // package gets the package text, because lInPackage is set to true after
                        // it.
                        if (!mayShowPackageDetails() || record.mPackageID < 0 || ((mActiveVenue.InvoiceSummarisePackages && lInPackage) || !mActiveVenue.InvoiceSummarisePackages))
                        {
                            lFileText += "<td " + lColumnWidth2 + " valign=middle><small>" + htmlText(record.mDescription) + "</small></td>";
                        }
                        else
                        {
                            //inv package
                            string lRateDesc = "";
                            // lInPackage stays false when packages are not summarised by day, so
                            // every later package row again gets the package text.
                            lInPackage = mActiveVenue.InvoiceSummarisePackagesByDay;

                            if (SdlCache.RateNames != null)
                            {
                                // The rate names are searched one by one on every package row that
                                // reaches this branch.
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    // Takes the details of the first rate name that matches the
                                    // row and is a package with text.
                                    if (rn.RateNameID == record.mRateNameID && rn.IsPackage && (!string.IsNullOrEmpty(rn.PackageDetails)))
                                    {
                                        lRateDesc = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }



                            if (lRateDesc.Length > 0)
                            {
                                // The description is encoded, but the package details are inserted
                                // as stored inside a paragraph, so any markup they hold is kept.
                                lFileText += "<td " + lColumnWidth2 + " valign=middle><small>" + htmlText(record.mDescription) + "</small><p>" + lRateDesc + "<p/></td>";
                            }
                            else
                            {
                                lFileText += "<td " + lColumnWidth2 + " valign=middle><small>" + htmlText(record.mDescription) + "</small></td>";
                            }

                        }

                        if (mHTMLDocType != Enums.HTMLDocType.CashInvoice && mHTMLDocType != Enums.HTMLDocType.CashProforma && mRes.GroupReservationFolio > 0)
                        {
                            // A line moved from another reservation shows its original reservation
                            // and guest, so a group invoice names who incurred it.
                            if (record.mOriginalReservationID > 0)
                            {
                                // Each group row makes its own server call for the guest name.
                                lGuestName = SdlDB.DBServer.GetGuestName(record.mOriginalReservationID);
                                lMainGuestResID = record.mOriginalReservationID.ToString();
                            }
                            else
                            {
                                lGuestName = SdlDB.DBServer.GetGuestName(record.mReservationID);
                                lMainGuestResID = record.mReservationID.ToString();
                            }

                            // The cell reads as the reservation id, a dash, then the guest name.
                            lFileText += "<td " + lColumnWidth3 + " valign=top><small>" +
                                                    lMainGuestResID + " - " + htmlText(lGuestName) + "</small></td>";

                        }
                        else
                        {
                            lFileText += "<td " + lColumnWidth3 + " valign=top><small>&nbsp</small></td>";
                        }

                        // An empty format string gives the same result as the general format.
                        lFileText += "<td " + lColumnWidth4 + " valign=\"top\", align=\"center\"><small>" + record.mQuantity.ToString("") + "</small></td>";
                        // The format puts the venue currency symbol before the number and groups
                        // digits with spaces, for example 12345.5 prints as the symbol followed by
                        // 12 345.50.
                        lFileText += "<td " + lColumnWidth5 + " valign=\"top\", align=\"right\"><small>" + record.mUnitPrice.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        // Tax and amount use the same currency format as the unit price, so the
                        // columns line up.
                        lFileText += "<td " + lColumnWidth6 + " valign=\"top\", align=\"right\"><small>" + record.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        lFileText += "<td " + lColumnWidth7 + " valign=\"top\", align=\"right\"><small>" + record.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        lFileText += "</tr>";
                        lFileText += "</tbody>";

                        // Totals add charges and payments together, so the total due is the net
                        // balance only if payment amounts arrive already negative from the layout.
                        lTotalTax += record.mTax;
                        lTotalAmount += record.mAmount;

                        // Any printed charge allows the single separator row before the first
                        // payment.
                        lChargesPrinted = true;
                    }
                }

                //Payments and Other
                foreach (SdhTransaction.sTransDispInfo record in mTrans)
                {
                    // Rows that are neither charges nor payments or expenses are never printed and
                    // never counted in the totals.
                    if (record.mPaymentTypeID > 0 || record.mExpenseTypeID > 0)
                    {
                        if (lChargesPrinted)
                        {
                            // lFirst becomes false on the first payment, so later payments add no
                            // more separator rows.
                            if (lFirst)
                            {
                                lFirst = false;

                                lFileText += "<tr>";
                                lFileText += "<td " + lColumnWidth1 + " valign=middle><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth2 + " valign=middle><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth3 + " valign=middle><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth4 + " valign=\"middle\", align=\"center\"><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth5 + " valign=\"middle\", align=\"right\"><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth6 + " valign=\"middle\", align=\"right\"><small>&nbsp</small></td>";
                                lFileText += "<td " + lColumnWidth7 + " valign=\"middle\", align=\"right\"><small>&nbsp</small></td>";
                                lFileText += "</tr>";
                            }
                        }

                        lFileText += "<tr>";

                        if (record.mPaymentTypeID > 0)
                        {
                            // Payments are dated by their bank date; other rows by their effective
                            // date.
                            lFileText += "<td " + lColumnWidth1 + " valign=middle><small>" + record.mBankDateShort + "</small></td>";
                        }
                        else
                        {
                            lFileText += "<td " + lColumnWidth1 + " valign=middle><small>" + record.mDateEffectiveShort + "</small></td>";
                        }

                        // The description is encoded here just as it is for charge rows.
                        lFileText += "<td " + lColumnWidth2 + " valign=middle><small>" + htmlText(record.mDescription) + "</small></td>";
                        // The guest column follows the same group rule as charge rows, so both
                        // kinds of row show who each line belongs to.
                        if (mHTMLDocType != Enums.HTMLDocType.CashInvoice && mHTMLDocType != Enums.HTMLDocType.CashProforma && mRes.GroupReservationFolio > 0)
                        {
                            if (record.mOriginalReservationID > 0)
                            {
                                lGuestName = SdlDB.DBServer.GetGuestName(record.mOriginalReservationID);
                                lMainGuestResID = record.mOriginalReservationID.ToString();
                            }
                            else
                            {
                                lGuestName = SdlDB.DBServer.GetGuestName(record.mReservationID);
                                lMainGuestResID = record.mReservationID.ToString();
                            }

                            lFileText += "<td " + lColumnWidth3 + " valign=middle><small>" +
                                                    lMainGuestResID + " - " + htmlText(lGuestName) + "</small></td>";

                        }
                        else
                        {
                            lFileText += "<td " + lColumnWidth3 + " valign=middle><small>&nbsp</small></td>";
                        }
                        lFileText += "<td " + lColumnWidth4 + " valign=\"middle\", align=\"center\"><small>" + record.mQuantity.ToString("") + "</small></td>";
                        lFileText += "<td " + lColumnWidth5 + " valign=\"middle\", align=\"right\"><small>" + record.mUnitPrice.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        lFileText += "<td " + lColumnWidth6 + " valign=\"middle\", align=\"right\"><small>" + record.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        lFileText += "<td " + lColumnWidth7 + " valign=\"middle\", align=\"right\"><small>" + record.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></td>";
                        lFileText += "</tr>";

                        // For example, a charge of 115.00 followed by a payment row of -115.00
                        // leaves Total Due at 0.00.
                        lTotalTax += record.mTax;
                        lTotalAmount += record.mAmount;
                    }
                }
            }
            lFileText += "</table>";

            lFileText += "<hr>";
            // The total row uses the same seven widths, so the tax and amount totals sit under
            // their columns.
            lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
            lFileText += "<tr>";
            lFileText += "<td " + lColumnWidth1 + " valign=middle><b><small>Total Due</small></b></td>";
            lFileText += "<td " + lColumnWidth2 + " valign=middle>&nbsp</td>";
            lFileText += "<td " + lColumnWidth3 + " valign=middle>&nbsp</td>";
            lFileText += "<td " + lColumnWidth4 + " valign=\"middle\", align=\"center\"><small>&nbsp</small></td>";
            lFileText += "<td " + lColumnWidth5 + " valign=\"middle\", align=\"right\"><b><small>&nbsp</small></b></td>";
            lFileText += "<td " + lColumnWidth6 + " valign=\"middle\", align=\"right\"><b><small>" + lTotalTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></b></td>";
            lFileText += "<td " + lColumnWidth7 + " valign=\"middle\", align=\"right\"><b><small>" + lTotalAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ### ### ##0.00") + "</small></b></td>";
            lFileText += "</tr>";
            lFileText += "</table>";

            // From here on, each closing message is added only for its own document type, and only
            // when the venue text is not null.
            if (mHTMLDocType == Enums.HTMLDocType.TaxInvoice || mHTMLDocType == Enums.HTMLDocType.CashInvoice)
            {
                if (mActiveVenue.InvoiceMessage != null)
                {
                    // Venue messages are inserted as raw markup with newlines turned into line
                    // breaks, so any HTML in them is kept.
                    lFileText += "<br><br><small>" + mActiveVenue.InvoiceMessage.Replace("\n", "<br>") + "</small>";
                }
            }

            if (mHTMLDocType == Enums.HTMLDocType.ProForma || mHTMLDocType == Enums.HTMLDocType.CashProforma)
            {
                if (mActiveVenue.ProFormaMessage != null)
                {
                    lFileText += "<br><br><small>" + mActiveVenue.ProFormaMessage.Replace("\n", "<br>") + "</small>";
                }
            }

            if (mHTMLDocType != Enums.HTMLDocType.CashInvoice && mHTMLDocType != Enums.HTMLDocType.CashProforma)
            {
                if (mHTMLDocType == Enums.HTMLDocType.Deposit)
                {
                    if (mActiveVenue.DepositMessage != null)
                    {
                        // The due date starts as the reservation's deposit date and the amount as
                        // its deposit amount.
                        DateTime lDepositDueDate = mRes.DepositDate;
                        decimal lDepositAmount = mRes.DepositAmount;

                        // A due date on or after departure is replaced by the arrival date. For
                        // example, a deposit date equal to the departure date prints the arrival
                        // date instead.
                        if (mRes.DepositDate >= mRes.DateDeparture)
                        {
                            lDepositDueDate = mRes.DateArrival;
                        }

                        string lDepositMessage = mActiveVenue.DepositMessage;
                        // The deposit message is a template: #amount# becomes the deposit amount
                        // with the currency symbol, for example 1500 prints as the symbol then "
                        // 1500.00", and #date# becomes the due date in long form.
                        lDepositMessage = lDepositMessage.Replace("#amount#", lDepositAmount.ToString(mActiveVenue.CurrencySymbol + " 0.00"));
                        // Unlike the line amounts, the deposit amount uses
                        // mActiveVenue.CurrencySymbol and has no digit grouping, so 12345 prints
                        // as 12345.00.
                        lDepositMessage = lDepositMessage.Replace("#date#", lDepositDueDate.ToString("dddd dd MMMM yyyy"));
                        lFileText += "<br><br><small>" + lDepositMessage.Replace("\n", "<br>") + "</small>";
                    }
                }
            }

            if (mHTMLDocType == Enums.HTMLDocType.Waitlist)
            {
                if (mActiveVenue.WaitlistMessage != null)
                {
                    lFileText += "<br><br><small>" + mActiveVenue.WaitlistMessage.Replace("\n", "<br>") + "</small>";
                }
            }
            if (mHTMLDocType == Enums.HTMLDocType.Quotation)
            {
                if (mActiveVenue.QuotationMessage != null)
                {
                    lFileText += "<br><br><small>" + mActiveVenue.QuotationMessage.Replace("\n", "<br>") + "</small>";
                }
            }

            // The banking rows show the venue's stored values as they are, one label and value per
            // row.
            if (mayShowBankingDetails())
            {
                lFileText += "<br><br>";
                lFileText += "<table border=0, width=100%, align=center, cellspacing=0>";
                {
                    lFileText += "<tr>";
                    lFileText += "<td width=20%><b>Banking Details</b></td>";
                    lFileText += "<td width=70%></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Account Holder :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankAccountHolder + "</small></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Bank Name :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankName + "</small></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Branch :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankBranchName + "</small></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Branch Code :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankBranchCode + "</small></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Account Number :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankAccountNumber + "</small></td>";
                    lFileText += "</tr>";

                    lFileText += "<tr>";
                    lFileText += "<td><small>Swift Code :</small></td>";
                    lFileText += "<td><small>" + mActiveVenue.BankSwiftCode + "</small></td>";
                    lFileText += "</tr>";

                }
                lFileText += "</table>";
            }

            if (mayShowCancellationPolicy())
            {
                // The conference application prints its own policy text. Both versions need a
                // non-null setting to appear.
                if (SdlDB.CurrentApp == SdlBase.LordaliaWCF.Enums.AppEnum.CONFERENCE)
                {
                    if (mActiveVenue.CancellationPolicyConference != null)
                    {
                        lFileText += "<br><b>Cancellation Policy</b><br><small>" + mActiveVenue.CancellationPolicyConference.Replace("\n", "<br>") + "</small>";
                    }
                }
                else
                {
                    if (mActiveVenue.CancellationPolicy != null)
                    {
                        lFileText += "<br><b>Cancellation Policy</b><br><small>" + mActiveVenue.CancellationPolicy.Replace("\n", "<br>") + "</small>";
                    }
                }
            }

            // The caller wraps this markup in the html and body tags.
            return lFileText;
        }

        /// <summary>
        /// Each document type reads its own venue switch. CashProforma appears twice and is shown
        /// if either the pro forma or the casual pro forma switch is on; the same holds in the two
        /// methods below.
        /// </summary>
        private bool mayShowBankingDetails()
        {
            // A document type with no clause here always returns false.
            if ((mHTMLDocType == Enums.HTMLDocType.Deposit && mActiveVenue.DepositBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.ProForma && mActiveVenue.ProFormaBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.ProFormaBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.CashInvoice && mActiveVenue.CasualInvoiceBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.CasualProformaBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorProforma && mActiveVenue.DebtorProformaBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorInvoice && mActiveVenue.DebtorInvoiceBanking) ||
                (mHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistBanking))
            {
                return true;
            }

            return false;
        }

        private bool mayShowCancellationPolicy()
        {
            // Uses the same per-type pattern as the banking check, with the Cancel switches. It is
            // checked after all other sections, so the policy always ends the document.
            if ((mHTMLDocType == Enums.HTMLDocType.Deposit && mActiveVenue.DepositCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.ProForma && mActiveVenue.ProFormaCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.ProFormaCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.CashInvoice && mActiveVenue.CasualInvoiceCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.CasualProformaCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorProforma && mActiveVenue.DebtorProformaCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorInvoice && mActiveVenue.DebtorInvoiceCancel) ||
                (mHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistCancel))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gates whether package rows may show the rate's package details instead of the plain line
        /// description.
        /// </summary>
        private bool mayShowPackageDetails()
        {
            // Checked once per charge row inside the package test, never for payment rows.
            if ((mHTMLDocType == Enums.HTMLDocType.Deposit && mActiveVenue.DepositPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.ProForma && mActiveVenue.ProFormaPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.ProFormaPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoicePackage) ||
                (mHTMLDocType == Enums.HTMLDocType.CashInvoice && mActiveVenue.CasualInvoicePackage) ||
                (mHTMLDocType == Enums.HTMLDocType.CashProforma && mActiveVenue.CasualProformaPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorProforma && mActiveVenue.DebtorProformaPackage) ||
                (mHTMLDocType == Enums.HTMLDocType.DebtorInvoice && mActiveVenue.DebtorInvoicePackage) ||
                (mHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistPackage))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Encodes guest and account text so that characters such as &lt; and &amp; display
        /// literally in the document.
        /// </summary>
        private static string htmlText(string value)
        {
            // Besides angle brackets and ampersands, this also encodes quotes, so values placed in
            // cells cannot end the cell early.
            return WebUtility.HtmlEncode(value);
        }
    }
}
