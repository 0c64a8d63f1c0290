/*
 * Tests BookmarkClass filling Word bookmarks for statements and invoices. template builds a
 * Document whose text has one "Name=" line per bookmark, with each bookmark placed just after its
 * "=". After the fill, filled splits the text back into a map from bookmark name to its
 * paragraphs. Statement tests pass a debtor holding invoices, allocations, payments, expenses and
 * commissions, and compare every line of the result. Invoice tests seed titles, products, contacts
 * and reservations, then check each tab-separated layout and a table bookmark. The constructor
 * sets the tax name, currency symbol and payment address, which appear in headings, amounts and
 * the payment link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Word;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Structs;
using Suite.Tests;
using Xunit;
using Trans = SdlBase.SemperWCF.SdhTransaction.sTransDispInfo;

namespace DorraVan.Tests
{
    public class WordTests
    {
        private readonly SemperServiceClient mServer = Desk.NewServer();
        /// <summary>
        /// The statement period shared by both statement tests; transactions after mEnd are left
        /// out of the results.
        /// </summary>
        private static readonly DateTime mStart = new DateTime(2024, 3, 1), mEnd = new DateTime(2024, 3, 31);

        public WordTests()
        {
            mServer.ActiveVenue.DefaultTaxName = "VAT";
            mServer.ActiveVenue.CurrencySymbol = "R";
            mServer.ActiveVenue.PaymentAddress = "https://pay.test/statement";
        }

        /// <summary>A document with one paragraph per bookmark, "Name=" and the bookmark, ending in "\n".</summary>
        private static Application template(params string[] pBookmarks)
        {
            // Example: template("A", "BC") gives the text A=, newline, BC=, newline. Bookmark A
            // goes at 0+1+1 = 2, just after its "=". lStart then moves to 3 to pass the "=" and
            // the newline, so BC goes at 3+2+1 = 6.
            Document lDocument = new Document(string.Concat(pBookmarks.Select(b => b + "=\n")));
            int lStart = 0;
            foreach (string lName in pBookmarks)
            {
                lDocument.Bookmarks.Add(lName, lStart + lName.Length + 1);
                lStart += lName.Length + 2;
            }
            return new Application { ActiveDocument = lDocument };
        }

        /// <summary>What was written at each bookmark of a template, its paragraphs ("\r") split.</summary>
        private static Dictionary<string, string[]> filled(Application pWord)
        {
            // Drops the final newline, splits into lines, keys each line by the text before its
            // first "=", and splits the rest on "\r" so a bookmark filled with several paragraphs
            // yields several entries. An unfilled bookmark yields a one-element array holding an
            // empty string, and filled text must contain no "\n", or its line would be split.
            return pWord.ActiveDocument.Text.TrimEnd('\n').Split('\n').ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1).Split('\r'));
        }

        private static string line(params object[] pCells)
        {
            // Cells of one expected statement or invoice line, joined by tabs as the bookmark text
            // uses them.
            return string.Join("\t", pCells);
        }

        private static SdhDebtor debtor()
        {
            // Payment 21 is -300, but only -200 of it is allocated to invoice 12, leaving -100
            // unallocated. Expense 31 is 40, with 15 allocated, leaving 25 uninvoiced. Expense 32
            // is a paid credit note, expense 33 falls after the period end, and only the first
            // commission is paid.
            return new SdhDebtor
            {
                AccountID = 5,
                DebtorInvoices = new List<DebtorInvoice> {
                    new DebtorInvoice { mInvoiceID = 12, mDate = new DateTime(2024, 3, 10), mDescription = "Conference", mVoucher = "V7", mTotal = 500, balance = 300 },
                    new DebtorInvoice { mInvoiceID = 11, mDate = new DateTime(2024, 3, 2), mDescription = "Dinner", mVoucher = "", mTotal = 80, balance = 0 } },
                PaymentAllocations = new List<DebtorTrans> {
                    new DebtorTrans { mTransactionID = 21, mInvoiceID = 12, mAmount = -200, mDate = new DateTime(2024, 3, 12), mDescription = "EFT" },
                    new DebtorTrans { mTransactionID = 22, mInvoiceID = 11, mAmount = -80, mDate = new DateTime(2024, 3, 3), mDescription = "Cash" },
                    new DebtorTrans { mTransactionID = 31, mInvoiceID = 10, mAmount = 15, mDate = new DateTime(2024, 3, 15), mDescription = "Refund" } },
                DebtorPayments = new List<DebtorTrans> {
                    new DebtorTrans { mTransactionID = 21, mAmount = -300, mDate = new DateTime(2024, 3, 12), mDescription = "EFT" },
                    new DebtorTrans { mTransactionID = 22, mAmount = -80, mDate = new DateTime(2024, 3, 3), mDescription = "Cash" } },
                DebtorExpenses = new List<DebtorTrans> {
                    new DebtorTrans { mTransactionID = 31, mAmount = 40, mDate = new DateTime(2024, 3, 15), mDescription = "Refund" },
                    new DebtorTrans { mTransactionID = 32, mAmount = 25, mDate = new DateTime(2024, 3, 16), mDescription = "Credit note", mCreditNotePaid = true },
                    new DebtorTrans { mTransactionID = 33, mAmount = 10, mDate = new DateTime(2024, 4, 5), mDescription = "Late fee" } },
                DebtorCommisionsPaid = new List<DebtorCommTrans> {
                    new DebtorCommTrans { mIsPaid = true, mDatePaid = new DateTime(2024, 3, 20), mDate = new DateTime(2024, 3, 18), mDescription = "Agent commission", mAmount = 35 },
                    new DebtorCommTrans { mIsPaid = false, mDatePaid = new DateTime(2024, 3, 20), mDate = new DateTime(2024, 3, 18), mDescription = "Unpaid", mAmount = 9 } }
            };
        }

        [Fact]
        public void ACurrentStatementShowsWhatIsOwedUpToItsEndDate()
        {
            Application lWord = template("Heading", "Details", "PaymentLink");

            // The trailing arguments 5 and 9 reappear in the payment link as the account and
            // contact, and the null reservation shows there as -1.
            new BookmarkClass().LoadStatementBookMarks(lWord, 0, 0, debtor(), SulWordStatementClass.StatementType.Current, mStart, mEnd, null, 5, 9);

            Dictionary<string, string[]> lDoc = filled(lWord);
            Assert.Equal(new[] { line("Date", "Invoice #", "Description", "Amount", "Balance") }, lDoc["Heading"]);
            // Traced: invoice 11 has a zero balance, so it is left out. Invoice 12 shows its 300
            // balance with the -200 allocation, and the running total stays 300. The unallocated
            // -100 brings it to 200, and the 25 left of expense 31 brings it to 225. The credit
            // note and the late fee do not appear.
            Assert.Equal(new[] { "", "Invoice 12", line("10 March 24", "12      ", "Conference (V7)", "300.00", "300.00"), line("12 March 24", "        ", "EFT", "-200.00", "300.00"),
                "", "Unallocated Payments", line("12 March 24", "", "", "EFT", "-100.00", "200.00"),
                "", "Uninvoiced Expenses", line("15 March 24", "", "", "Refund", "25.00", "225.00"), "" }, lDoc["Details"]);
            // The link ends with the final running balance of the Details section, 225.00.
            Assert.Equal(new[] { "https://pay.test/statement?account=5&contact=9&reservation=-1&amount=225.00" }, lDoc["PaymentLink"]);
        }

        [Fact]
        public void APeriodStatementShowsThePeriodWithAllocationsAndPaidCommissions()
        {
            Application lWord = template("Details", "PaymentLink");

            // Passing a reservation puts its ID, 4, into the link instead of -1.
            new BookmarkClass().LoadStatementBookMarks(lWord, 0, 0, debtor(), SulWordStatementClass.StatementType.Period, mStart, mEnd, new SdhReservation { ReservationID = 4 }, 5, 9);

            Dictionary<string, string[]> lDoc = filled(lWord);
            // A period statement also lists settled invoice 11 and the paid credit note, which
            // takes the total from 225 to 250. The allocation section shows full invoice totals
            // and full payments. Its Allocated line shows the negated allocation, so -200 gives
            // 200.00 while the EFT line above it keeps -300. The unpaid commission of 9 and the
            // late fee are left out.
            Assert.Equal(new[] { "", "Invoice 11", line("02 March 24", "11      ", "Dinner", "0.00", "0.00"), line("03 March 24", "        ", "Cash", "-80.00", "0.00"),
                "", "Invoice 12", line("10 March 24", "12      ", "Conference (V7)", "300.00", "300.00"), line("12 March 24", "        ", "EFT", "-200.00", "300.00"),
                "", "Unallocated Payments", line("12 March 24", "", "", "EFT", "-100.00", "200.00"),
                "", "Uninvoiced Expenses", line("15 March 24", "", "", "Refund", "25.00", "225.00"), line("16 March 24", "", "", "Credit note", "25.00", "250.00"),
                "", "Invoices with allocated Payments or Expenses", line("02 March 24", "11      ", "Dinner", "80.00", ""), line("03 March 24", "", "", "Cash", "-80.00", ""),
                line("", "", "", "Allocated to Invoice 11", "80.00", ""), line("10 March 24", "12      ", "Conference (V7)", "500.00", ""),
                line("12 March 24", "", "", "EFT", "-300.00", ""), line("", "", "", "Allocated to Invoice 12", "200.00", ""),
                "", "Commission Transactions Paid", line("18 March 24", "", "", "Agent commission", "35.00", ""), "" }, lDoc["Details"]);
            // The amount in the link follows the larger period total, 250.00.
            Assert.Equal(new[] { "https://pay.test/statement?account=5&contact=9&reservation=4&amount=250.00" }, lDoc["PaymentLink"]);
        }

        private List<Trans> transactions()
        {
            // Resets the titles table so title 1 resolves, then seeds the objects the folio and
            // guest columns look up. Reservation 3 has a titled contact, 2 adults and children of
            // 1 and 2. The levy was moved from reservation 4. The card payment has a bank date
            // that differs from its effective date, and the final adjustment has no type or
            // reservation.
            TestDatabase.Clear("SdlTitles");
            TestDatabase.Execute("INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (1,'Mrs',1)");
            mServer.Products.Add(new SdhProduct { ProductID = 1, Name = "Room 1", Description = "Sea room", IsAccommodation = true });
            mServer.Contacts.AddRange(new[] { new SdlContact { ContactID = 1, TitleID = 1, Firstname = "Ann", Lastname = "Smith" }, new SdlContact { ContactID = 2, Firstname = "Bob", Lastname = "Jones" } });
            mServer.Reservations.AddRange(new[] { new SdhReservation { ReservationID = 3, ContactID = 1, ProductID = 1, Adults = 2, Child1 = 1, Child2 = 2 }, new SdhReservation { ReservationID = 4, ContactID = 2 } });
            return new List<Trans> {
                new Trans { mProductID = 1, mDateEffectiveShort = "01/03/24", mDescription = "Room 1 - 2 nights", mReceipt = "R1", mQuantity = 2, mUnitPrice = 100, mTax = 26.09m, mAmount = 200, mReservationID = 3 },
                new Trans { mLevyID = 4, mDateEffectiveShort = "01/03/24", mDescription = "Tourism levy", mReceipt = "R1", mQuantity = 1, mUnitPrice = 2, mAmount = 2, mReservationID = 3, mOriginalReservationID = 4 },
                new Trans { mPaymentTypeID = 1, mDateEffectiveShort = "03/03/24", mBankDateShort = "02/03/24", mDescription = "Card", mReceipt = "P1", mQuantity = 1, mAmount = -150 },
                new Trans { mExpenseTypeID = 2, mDateEffectiveShort = "03/03/24", mDescription = "Refund", mReceipt = "E1", mQuantity = 1, mAmount = 20 },
                new Trans { mDateEffectiveShort = "04/03/24", mDescription = "Adjustment", mQuantity = 1, mTax = 1.5m, mAmount = 10 } };
        }

        [Fact]
        public void EachInvoiceLayoutGetsOneLinePerTransactionOrPayment()
        {
            string[] lNames = { "TR_Hd", "TR_001", "TRPay_001", "TR_002", "TR_Hdv5", "TR_001v2", "TR_001v5", "TRPay_001v2", "TR_002v3", "TRPay_001v3", "TR_001v4", "TRPay_001v4", "GR_Hd", "GR_List", "GRP_Trans" };
            Application lWord = template(lNames);
            List<Trans> lTrans = transactions();

            // Only the first reservation is passed, so the guest list holds a single row.
            new BookmarkClass().LoadWordInvoiceBookMarks(lWord, lTrans, mServer.Reservations.Take(1).ToList());

            Dictionary<string, string[]> lDoc = filled(lWord);
            Assert.Equal(line("Date", "", "Description", "VAT", "Amount", ""), lDoc["TR_Hd"].Single());
            // TR_001 gets the lines with no payment or expense type, and TRPay_001 gets payments
            // and expenses. Tax is shown to two decimals, as 0.00 where none is set, and each list
            // ends with an empty paragraph.
            Assert.Equal(new[] { line("01/03/24", "", "Room 1 - 2 nights", "26.09", "200.00"), line("01/03/24", "", "Tourism levy", "0.00", "2.00"), line("04/03/24", "", "Adjustment", "1.50", "10.00"), "" }, lDoc["TR_001"]);
            Assert.Equal(new[] { line("03/03/24", "", "Card", "0.00", "-150.00"), line("03/03/24", "", "Refund", "0.00", "20.00"), "" }, lDoc["TRPay_001"]);
            // TR_002 leaves out the accommodation charge and keeps the other four lines in order.
            Assert.Equal(new[] { "Tourism levy", "Card", "Refund", "Adjustment" }, lDoc["TR_002"].Where(l => l != "").Select(l => l.Split('\t')[2]));
            Assert.Equal(line("Date", "Description", "Folio", "Quantity", "VAT", "Amount", ""), lDoc["TR_Hdv5"].Single());
            // The folio column is the reservation ID, a dash and the contact's full name. The levy
            // shows its original reservation 4 and that reservation's contact, and the adjustment
            // has no reservation, so its folio and quantity are blank. v2 leaves out the tax
            // column that v5 adds.
            Assert.Equal(new[] { line("01/03/24", "Room 1 - 2 nights", "3 - Ann Smith", "2", "200.00"), line("01/03/24", "Tourism levy", "4 - Bob Jones", "1", "2.00"), line("04/03/24", "Adjustment", "", "", "10.00"), "" }, lDoc["TR_001v2"]);
            Assert.Equal(new[] { line("01/03/24", "Room 1 - 2 nights", "3 - Ann Smith", "2", "26.09", "200.00"), line("01/03/24", "Tourism levy", "4 - Bob Jones", "1", "0.00", "2.00"), line("04/03/24", "Adjustment", "", "", "1.50", "10.00"), "" }, lDoc["TR_001v5"]);
            Assert.Equal(new[] { line("03/03/24", "Card", "", "", "-150.00"), line("03/03/24", "Refund", "", "", "20.00"), "" }, lDoc["TRPay_001v2"]);
            Assert.Equal(4, lDoc["TR_002v3"].Count(l => l != ""));
            Assert.Equal(new[] { line("03/03/24", "Card", "", "-150.00"), line("03/03/24", "Refund", "", "20.00"), "" }, lDoc["TRPay_001v3"]);
            // v4 puts the currency symbol before every amount and places a minus sign ahead of the
            // symbol.
            Assert.Equal(line("01/03/24", "", "Room 1 - 2 nights", "R26.09", "R200.00"), lDoc["TR_001v4"][0]);
            Assert.Equal(new[] { line("03/03/24", "", "Card", "R0.00", "-R150.00"), line("03/03/24", "", "Refund", "R0.00", "R20.00"), "" }, lDoc["TRPay_001v4"]);
            Assert.Equal(line("Product", "Product Description", "Guest Name", "Adults", "Children", ""), lDoc["GR_Hd"].Single());
            // The guest name is the title plus the last name, and the children column is the sum
            // of the child counts, 1 + 2 = 3.
            Assert.Equal(new[] { line("Room 1", "Sea room", "Mrs Smith", "2", "3", ""), "" }, lDoc["GR_List"]);
            // The room line is the only one with a unit price. Expenses come before payments, and
            // the adjustment, which has no reservation, does not appear.
            Assert.Equal(new[] { line("01/03/24", "Room 1 - 2 nights", "R1", "2", "R100.00", "R200.00"), line("01/03/24", "Tourism levy", "R1", "1", "", "R2.00"),
                line("03/03/24", "Refund", "E1", "1", "", "R20.00"), line("03/03/24", "Card", "P1", "1", "", "-R150.00"), "" }, lDoc["GRP_Trans"]);
        }

        [Fact]
        public void TheTransactionsTableIsFilledCellByCellWithRowsAdded()
        {
            // The table has 2 rows and 6 columns, with the bookmark on row 2, column 1, so filling
            // starts below the first row.
            Document lDocument = new Document("Invoice\r");
            Table lTable = new Table(2, 6);
            lDocument.Bookmarks.Add("Transactions", lTable, 2, 1);
            Application lWord = new Application { ActiveDocument = lDocument };

            // Four transactions: two charges, then an empty separator row, then the payment and
            // the expense, so the table grows from 2 rows to 6.
            new BookmarkClass().LoadWordInvoiceBookMarks(lWord, transactions().Take(4).ToList(), null);

            Func<int, string[]> lRow = r => Enumerable.Range(1, 6).Select(c => lTable.Cell(r, c)).ToArray();
            Assert.Equal(6, lTable.Rows);
            Assert.Equal(new[] { "01/03/24", "Room 1 - 2 nights", "2", "R100.00", "R26.09", "R200.00" }, lRow(2));
            Assert.Equal(new[] { "01/03/24", "Tourism levy", "1", "R2.00", "R0.00", "R2.00" }, lRow(3));
            Assert.Equal(new[] { "", "", "", "", "", "" }, lRow(4));
            // The card row shows its bank date instead of its effective date, and an unset unit
            // price and tax show as R0.00.
            Assert.Equal(new[] { "02/03/24", "Card", "1", "R0.00", "R0.00", "-R150.00" }, lRow(5));
            Assert.Equal(new[] { "03/03/24", "Refund", "1", "R0.00", "R0.00", "R20.00" }, lRow(6));
        }

        [Fact]
        public void NullListsLeaveTheirBookmarksEmpty()
        {
            Application lWord = template("TR_Hd", "TR_001", "TRPay_001v2", "GR_List", "GRP_Trans");

            // With null lists, only the static TR_Hd heading is written and every list bookmark
            // stays empty.
            new BookmarkClass().LoadWordInvoiceBookMarks(lWord, null, null);

            Assert.Equal(new[] { "Date\t\tDescription\tVAT\tAmount\t", "", "", "", "" }, filled(lWord).Values.Select(v => string.Join("\r", v)));
        }
    }
}
