/*
 * Builds hotel and conference documents with SulHTMLDocumentClass and checks the HTML file each
 * one writes, and whether that file is shown in the browser or mailed. The constructor points the
 * static SdlDB and SdlMapiEmail settings at an in-memory service client and a unique temporary
 * folder. It also seeds a venue, a contact, a reservation and three transactions. It puts the
 * stubs/iexplore folder first on PATH so that each launch of iexplore appends a line to a log
 * file. make builds a document, shown waits for the log lines, and setSwitches turns the venue's
 * banking and cancellation switches on or off by name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using SdlBase;
using SdlBase.LordaliaWCF;
using SdlBase.SemperWCF;
using Suite.Tests;
using Xunit;
using Contact = SdlBase.LordaliaWCF.SdlContact;
using Reservation = SdlBase.LordaliaWCF.SdhReservation;
using Transaction = SdlBase.LordaliaWCF.SdhTransaction;
using DocType = SdlBase.LordaliaWCF.Enums.HTMLDocType;

namespace DorraVan.HtmlDocuments.Tests
{
    public class HtmlDocumentTests
    {
        private readonly SemperServiceClient mServer = new SemperServiceClient();
        /// <summary>
        /// A fresh GUID per test instance keeps each test's documents, logo, outbox and browser log
        /// apart from every other test's.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "html-documents-tests", Guid.NewGuid().ToString());
        private readonly string mTemp, mBrowserLog;
        private readonly Contact mContact;
        private readonly Reservation mRes;
        private readonly List<Transaction> mTrans;

        public HtmlDocumentTests()
        {
            // These are static settings shared by all the code under test, so every test sets them
            // again. The conference test relies on HOTEL being restored here for the tests after
            // it.
            SdlDB.DBServer = mServer;
            SdlDB.DefaultReportsPath = mRoot;
            SdlDB.CurrentApp = Enums.AppEnum.HOTEL;
            mTemp = Path.Combine(mRoot, "Temp");
            mBrowserLog = Path.Combine(mRoot, "iexplore.log");
            SdlMapiEmail.OutboxFolder = Path.Combine(mRoot, "outbox");
            // Walks up from the test binaries to the folder holding Suite.slnx, where the stubs
            // folder lives.
            string lStubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(lStubs, "Suite.slnx"))) lStubs = Path.GetDirectoryName(lStubs);
            // The stubs folder comes before the system folders, so iexplore resolves to the script
            // there. The colon separator is the Unix PATH form.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(lStubs, "stubs", "iexplore") + ":/usr/bin:/bin");
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", mBrowserLog);

            // Titles are read from the database, which is how TitleID 1 is printed as Mr.
            // SdInvoices is cleared so that only the invoice inserted by the issue-date test
            // exists.
            TestDatabase.Clear("SdlTitles", "SdInvoices");
            TestDatabase.Execute("INSERT INTO SdlTitles (TitleID, Name) VALUES (1, 'Mr'), (2, 'Mrs')");
            mServer.Countries.Add(new SdlCountry { ID = 27, Name = "South Africa" });
            mServer.ReservationStatuses.Add(new SdlReservationStatus { ReservationStatusID = 2, Description = "Provisional" });
            mServer.Images.Add(new SdlImage { ImageID = 3, Image = new Bitmap(4, 2) });
            // The CRLF in the work address is printed as a comma. The #amount# and #date#
            // placeholders in the deposit message are filled from DepositAmount and DepositDate,
            // giving R 1500.00 and a long-form date.
            mServer.ActiveVenue = new SdlBase.LordaliaWCF.SdlVenueInfo
            {
                Name = "Harbour Lodge", CurrencySymbol = "R", AddressWorkAddress = "1 Quay Rd\r\nHarbour", AddressWorkCntryID = 27, DefaultTaxName = "VAT", LogoImageID = 3,
                DepositHeader = "Deposit Request", InvoiceHeader = "Tax Invoice", ProFormaHeader = "Pro Forma", WaitlistHeader = "Waiting List", QuotationHeader = "Quotation",
                DepositMessage = "Pay #amount# by #date#", InvoiceMessage = "Thank you", ProFormaMessage = "Please pay", WaitlistMessage = "We will call", QuotationMessage = "Valid for a month",
                BankName = "Coast Bank", CancellationPolicy = "Seven days notice", CancellationPolicyConference = "Thirty days notice"
            };
            // Saving gives the contact its ContactID before the reservation refers to it.
            mContact = saved(new Contact { TitleID = 1, Firstname = "Ann", Lastname = "Lee", EmailAddress = "ann@example.com", AddressPostalAddress = "2 Hill St" });
            // Arrival to departure spans four days, which the documents print as 4 nights.
            mRes = new Reservation { ContactID = mContact.ContactID, DateArrival = new DateTime(2024, 3, 3), DateDeparture = new DateTime(2024, 3, 7), Adults = 2, Child1 = 1,
                ReservationStatusID = 2, DepositAmount = 1500, DepositDate = new DateTime(2024, 3, 7) };
            // SaveReservation takes the SemperWCF type by ref, so the reservation is passed
            // through a local of that type. The tests read mRes.ReservationID afterwards.
            SdlBase.SemperWCF.SdhReservation lRes = mRes;
            mServer.SaveReservation(ref lRes, 1);
            // The lines are a 2000 room line with 260 tax, a 500 card payment and a 50 levy. The
            // expected total of 1 550.00 is 2000 + 50 − 500, and 1 000.00 equals the room amount
            // over its quantity of 2.
            mTrans = new List<Transaction>
            {
                new Transaction { ProductID = 5, Description = "Sea room", Quantity = 2, Amount = 2000, Tax = 260, DateEffective = new DateTime(2024, 3, 4) },
                new Transaction { PaymentTypeID = 1, Description = "Card payment", Amount = -500, BankDate = new DateTime(2024, 3, 1) },
                new Transaction { LevyID = 2, Description = "Tourism levy", Quantity = 1, Amount = 50, DateEffective = new DateTime(2024, 3, 3) },
            };
        }

        /// <summary>Makes the document as the desktop does and gives the text of the HTML file it wrote.</summary>
        private string make(DocType pType, bool pIsEmail = false, SdlBase.LordaliaWCF.SdlAccount pAccount = null, int pInvoiceID = -1, List<Reservation> pReses = null)
        {
            // Earlier files are deleted first so that Single below finds only the file this call
            // writes. The folder does not exist before the first call.
            if (Directory.Exists(mTemp))
                foreach (string lOld in Directory.GetFiles(mTemp, "*.html")) File.Delete(lOld);
            // The constructor alone writes the file and then shows or mails it; nothing is
            // returned.
            new SulHTMLDocumentClass(pType, pInvoiceID, mRes, pReses, mTrans, mContact, pAccount, pIsEmail, true);
            return File.ReadAllText(Directory.GetFiles(mTemp, "*.html").Single());
        }

        private T saved<T>(T pContact) where T : SdlBase.SemperWCF.SdlContact
        {
            // The constraint makes T a reference type derived from the SemperWCF contact, so this
            // local refers to the caller's object. Returning pContact keeps its LordaliaWCF type
            // for the tests, which then read its ContactID.
            SdlBase.SemperWCF.SdlContact lContact = pContact;
            mServer.SaveContact(ref lContact, 1);
            return pContact;
        }

        /// <summary>The lines the browser's stand-in recorded, once it has written pCount of them.</summary>
        private string[] shown(int pCount)
        {
            // The browser is launched without waiting, so this polls up to 100 times at 50 ms,
            // about five seconds, until the log has pCount lines. After that it returns whatever
            // exists, an empty array if no log was written, and leaves the count to the caller's
            // assertion.
            for (int i = 0; i < 100 && (!File.Exists(mBrowserLog) || File.ReadAllLines(mBrowserLog).Length < pCount); i++) Thread.Sleep(50);
            return File.Exists(mBrowserLog) ? File.ReadAllLines(mBrowserLog) : new string[0];
        }

        private void setSwitches(string pPrefix, bool pOn)
        {
            // Each prefix names two boolean venue properties, such as DepositBanking and
            // DepositCancel, which are set by reflection.
            foreach (string lKind in new[] { "Banking", "Cancel" })
                typeof(SdlBase.LordaliaWCF.SdlVenueInfo).GetProperty(pPrefix + lKind).SetValue(mServer.ActiveVenue, pOn);
        }

        [Theory]
        [InlineData(DocType.Deposit, "Deposit", "Deposit Request", "Pay R 1500.00 by Sunday 03 March 2024")]
        [InlineData(DocType.TaxInvoice, "Invoice", "Tax Invoice", "Thank you")]
        [InlineData(DocType.CashProforma, "CasualProforma", "Pro Forma", "Please pay")]
        public void EachDocumentTypeIsWrittenWithItsTextsAndShown(DocType pType, string pSwitch, string pHeader, string pMessage)
        {
            // Every other document type gets its switches turned on and this type gets them off.
            // Banking or cancellation text in this first file would therefore show the document
            // reading another type's switches. The cash pro forma also keeps the ProForma switches
            // off.
            foreach (string lOther in new[] { "Deposit", "Invoice", "CasualInvoice", "ProForma", "CasualProforma", "Quotation", "Waitlist", "DebtorProforma", "DebtorInvoice" })
                setSwitches(lOther, lOther != pSwitch && !(pType == DocType.CashProforma && lOther == "ProForma"));
            string lOff = make(pType);
            // libgdiplus does not map the backslash in "Temp\Logo.bmp", so on Mono the logo can be
            // a file of that name beside Temp.
            Assert.Single(Directory.GetFiles(mRoot, "*Logo.bmp", SearchOption.AllDirectories));
            // Only now are this type's own switches turned on, for the second document.
            setSwitches(pSwitch, true);
            string lHtml = make(pType);
            bool lCash = pType == DocType.CashProforma;

            Assert.DoesNotContain("Banking Details", lOff);
            Assert.DoesNotContain("Seven days notice", lOff);
            Assert.Contains("Harbour Lodge", lHtml);
            Assert.Contains("1 Quay Rd, Harbour", lHtml);
            Assert.Contains("VAT :", lHtml);
            Assert.Contains("South Africa", lHtml);
            Assert.Contains("<IMG SRC=", lHtml);
            Assert.Contains("<big><big>" + pHeader + "</big></big>", lHtml);
            Assert.Contains(lCash ? "Reference : Cash Sale" : "Reference No. " + mRes.ReservationID, lHtml);
            // A cash pro forma has no guest, so the contact's name, address, arrival date and
            // night count must be absent, and its reference reads Cash Sale.
            Assert.Equal(!lCash, lHtml.Contains("<small>Mr Lee</small>"));
            Assert.Equal(!lCash, lHtml.Contains("<small>2 Hill St</small>"));
            Assert.Equal(!lCash, lHtml.Contains("<small>Sunday 03 March 2024</small>"));
            Assert.Equal(!lCash, lHtml.Contains("No of Nights :</small></td><td width=30%><small>4</small>"));
            Assert.Equal(pType == DocType.Deposit, lHtml.Contains("Status : Provisional"));
            // Charges, the levy as well as the room, are listed before the payment.
            Assert.True(lHtml.IndexOf("Tourism levy") < lHtml.IndexOf("Card payment") && lHtml.IndexOf("Sea room") < lHtml.IndexOf("Card payment"));
            Assert.Contains("R  1 000.00", lHtml);
            Assert.Contains("<b><small>R   260.00</small></b>", lHtml);
            Assert.Contains("<b><small>R  1 550.00</small></b>", lHtml);
            Assert.Contains(pMessage, lHtml);
            Assert.Contains("Banking Details", lHtml);
            Assert.Contains("Coast Bank", lHtml);
            Assert.Contains("<b>Cancellation Policy</b><br><small>Seven days notice", lHtml);
            // Two documents were made, so the browser was launched twice. The last line names the
            // second file, the only one left after make deleted the first.
            string[] lShown = shown(2);
            Assert.Equal(2, lShown.Length);
            Assert.EndsWith(Path.GetFileName(Directory.GetFiles(mTemp, "*.html").Single()), lShown[1]);
        }

        [Fact]
        public void AnEmailedDocumentGoesToTheContactOrIsShownWithoutAnAddress()
        {
            // With an email address the document goes to the outbox as a message addressed to the
            // contact. The message names the HTML file and greets the contact by full name, and
            // the browser is never launched.
            make(DocType.ProForma, true);
            string[] lMails = Directory.GetFiles(SdlMapiEmail.OutboxFolder);
            string lMail = File.ReadAllText(lMails.Single());
            Assert.Contains("To: ann@example.com\n", lMail);
            Assert.Contains(Path.GetFileName(Directory.GetFiles(mTemp, "*.html").Single()) + "\n", lMail);
            Assert.EndsWith("\n\nDear Ann Lee,\n\nPlease review the attached file(s).", lMail);
            Assert.False(File.Exists(mBrowserLog));

            // With an empty address the document is shown instead, and the outbox still holds only
            // the first message.
            mContact.EmailAddress = "";
            make(DocType.ProForma, true);
            Assert.Single(shown(1));
            Assert.Single(Directory.GetFiles(SdlMapiEmail.OutboxFolder));
        }

        [Fact]
        public void TwoDocumentsMadeInOneSecondAreBothWrittenAndShown()
        {
            // These are built directly rather than through make, so the first file is kept. Two
            // files and two launches show that the second document neither replaced nor skipped
            // the first.
            new SulHTMLDocumentClass(DocType.ProForma, -1, mRes, null, mTrans, mContact, null, false, true);
            new SulHTMLDocumentClass(DocType.ProForma, -1, mRes, null, mTrans, mContact, null, false, true);
            Assert.Equal(2, Directory.GetFiles(mTemp, "*.html").Length);
            Assert.Equal(2, shown(2).Length);
        }

        [Fact]
        public void ABillingAccountAddressesItsContactAndNamesTheGuest()
        {
            Contact lBooker = saved(new Contact { TitleID = 2, Lastname = "Cole", AddressPostalAddress = "" });
            Contact lClerk = saved(new Contact { TitleID = 1, Lastname = "Dube", AddressPostalAddress = "" });
            SdlBase.LordaliaWCF.SdlAccount lAccount = new SdlBase.LordaliaWCF.SdlAccount { accountID = 8, name = "Cole & Co", VATRegNumber = "4410", AddressPostalAddress = "9 Dock Rd", defaultContactID = lClerk.ContactID };
            // OtherAccID matching accountID 8 addresses the document to the booker. With 0 it
            // falls back to the account's default contact, as the last assertion shows.
            mRes.OtherAccID = 8;
            mRes.BookedByContactID = lBooker.ContactID;

            string lHtml = make(DocType.TaxInvoice, pAccount: lAccount);
            Assert.Contains("Attention :</small></td><td width=70%><small>Mrs Cole</small>", lHtml);
            // The ampersand in the account name is HTML-encoded.
            Assert.Contains("<small>Cole &amp; Co</small>", lHtml);
            Assert.Contains("<small>4410</small>", lHtml);
            Assert.Contains("<small>9 Dock Rd</small>", lHtml);
            Assert.Contains("Guest :</small></td><td width=70%><small>Mr Lee</small>", lHtml);
            mRes.OtherAccID = 0;
            Assert.Contains("Attention :</small></td><td width=70%><small>Mr Dube</small>", make(DocType.TaxInvoice, pAccount: lAccount));
        }

        [Fact]
        public void AGroupFolioSpansItsReservationsAndNamesEachLinesGuest()
        {
            // The second reservation belongs to mRes's group folio, arrives a day earlier and
            // leaves two days later.
            Reservation lOther = new Reservation { ContactID = saved(new Contact { Firstname = "Ben", Lastname = "Ash" }).ContactID, Adults = 3, Child2 = 2,
                DateArrival = new DateTime(2024, 3, 2), DateDeparture = new DateTime(2024, 3, 9), GroupReservationFolio = mRes.ReservationID };
            SdlBase.SemperWCF.SdhReservation lRes = lOther;
            mServer.SaveReservation(ref lRes, 1);
            mRes.GroupReservationFolio = mRes.ReservationID;
            mRes.GroupName = "Choir";
            mTrans.ForEach(t => t.ReservationID = mRes.ReservationID);
            // The room line is tagged with the other reservation, so the guest lines name both
            // reservations.
            mTrans[0].OriginalReservationID = lOther.ReservationID;

            string lHtml = make(DocType.ProForma, pReses: new List<Reservation> { mRes, lOther });
            Assert.Contains("Group Name : Choir", lHtml);
            Assert.Contains("<small>Saturday 02 March 2024</small>", lHtml);
            Assert.Contains("<small>Saturday 09 March 2024</small>", lHtml);
            // The group spans the earliest arrival to the latest departure, 7 nights. Adults are 2
            // + 3 = 5, children are Child1 1 plus Child2 2 = 3, and one room per reservation gives
            // 2.
            Assert.Contains("No of Nights :</small></td><td width=30%><small>7</small>", lHtml);
            Assert.Contains("No of Adults :</small></td><td width=30%><small>5</small>", lHtml);
            Assert.Contains("No of Children :</small></td><td width=30%><small>3</small>", lHtml);
            Assert.Contains("No of Rooms :</small></td><td width=30%><small>2</small>", lHtml);
            Assert.Contains("Guest Details", lHtml);
            Assert.Contains("<small>" + lOther.ReservationID + " - Ben Ash</small>", lHtml);
            Assert.Contains("<small>" + mRes.ReservationID + " - Ann Lee</small>", lHtml);
        }

        [Fact]
        public void AnIssuedInvoiceIsDatedByItsIssueDate()
        {
            TestDatabase.Execute("INSERT INTO SdInvoices (InvoiceID, IssueDate) VALUES (77, '2024-03-07')");

            // Invoice 77 is dated by its stored issue date, not by the day the document is made.
            string lHtml = make(DocType.TaxInvoice, pInvoiceID: 77);
            Assert.Contains("Invoice No. 77", lHtml);
            Assert.Contains("<br>Thursday 07 March 2024<br>", lHtml);
        }

        [Fact]
        public void APackageRowShowsThePackageDetailsOrElseItsDescription()
        {
            // With both flags on, a package rate name prints its details under the line's
            // description.
            mServer.ActiveVenue.ProFormaPackage = mServer.ActiveVenue.InvoiceSummarisePackages = true;
            mServer.RateNames.Add(new SdlBase.LordaliaWCF.SdhRateName { RateNameID = 6, IsPackage = true, PackageDetails = "Bed <i>and</i> breakfast" });
            mServer.RateNames.Add(new SdlBase.SemperWCF.SdhRateName { RateNameID = 7 });
            mTrans[0].PackageID = 0;
            mTrans[0].RateNameID = 6;

            // The package details are inserted as HTML, unescaped. Rate name 7 is not a package,
            // so only the description shows.
            Assert.Contains("<small>Sea room</small><p>Bed <i>and</i> breakfast<p/></td>", make(DocType.ProForma));
            mTrans[0].RateNameID = 7;
            Assert.Contains("<td width=30% valign=middle><small>Sea room</small></td>", make(DocType.ProForma));
        }

        [Fact]
        public void TheConferenceApplicationTotalsItsLayoutAndPrintsItsOwnPolicy()
        {
            // CurrentApp is static, and the constructor resets it to HOTEL for the next test.
            SdlDB.CurrentApp = Enums.AppEnum.CONFERENCE;
            mServer.ActiveVenue.QuotationCancel = true;

            string lHtml = make(DocType.Quotation);
            Assert.Contains("<b><small>R  1 550.00</small></b>", lHtml);
            // The conference application prints CancellationPolicyConference and never the hotel
            // policy, and its total still comes to 1 550.00.
            Assert.Contains("<b>Cancellation Policy</b><br><small>Thirty days notice", lHtml);
            Assert.DoesNotContain("Seven days notice", lHtml);
        }
    }
}
