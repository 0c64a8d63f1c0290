/*
 * Tests the accounting-period export against a test database. The constructor clears the tables,
 * starts the invoice sequence at 1000, adds one venue, one tax and a January history, and resets
 * the cached venue. Tests call Create for the first period and Close for later ones, then read the
 * Pastel_ExportID tags and the balance columns of SdlAccountingExports. addFebruary adds the
 * second period's data and is called only after Create, so those rows fall after the first close.
 */
using System;
using BelraBex;
using Suite.Tests;
using Xunit;

namespace BelraBex.Tests
{
    public class AccountingExportTests
    {
        /// <summary>
        /// The two period ends, each at the last day of its month at 23:00.
        /// </summary>
        private static readonly DateTime mFirstClose = new DateTime(2026, 1, 31, 23, 0, 0);
        private static readonly DateTime mSecondClose = new DateTime(2026, 2, 28, 23, 0, 0);

        public AccountingExportTests()
        {
            // Every table the export reads or writes is emptied, so each test starts from the same
            // data.
            TestDatabase.Clear("SdlAccountingExports", "SdInvoices", "SxInvoiceTransaction", "SdTransactions", "SdReservations", "SdlGoodsReceivedHeader", "SdlVenues", "SdlTaxes", "SdlExpenseTypes");
            TestDatabase.Execute(
                "DELETE FROM SsSequences WHERE TableName='SdInvoices'",
                "INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdInvoices',1000)",
                "INSERT INTO SdlVenues (VenueID,AccountID,VoucherHeader,VoucherHeaderNonTax,VoucherHeaderZeroTax,GiftVoucherExpenseTypeID,MiscellaneousFees,BirdFeeExpenseTypeID) VALUES (1,900,50,51,52,53,54,55)",
                "INSERT INTO SdlTaxes (TaxID,Name,Percentage,TaxTypeID,LongTaxTypeID) VALUES (1,'VAT',15,8,9)",
                "INSERT INTO SdReservations (ReservationID,IsActive) VALUES (100,1),(101,0)",
                // January: a walk-in invoice, an open invoice on reservation 100 and a part payment linked to it.
                "INSERT INTO SdInvoices (InvoiceID,IssueDate,IsCancelled) VALUES (1,'2026-01-10',0)",
                "INSERT INTO SdInvoices (InvoiceID,IssueDate,ReservationID,ContactID,IsCancelled) VALUES (2,'2026-01-15',100,5,0)",
                "INSERT INTO SdTransactions (TransactionID,Amount,ExpenseTypeID,DateEffective,DateCreated,ReservationID,ContactID) VALUES (1,100,2,'2026-01-15','2026-01-15',100,5)",
                "INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,DateCreated) VALUES (2,1,100,'2026-01-15')",
                "INSERT INTO SdTransactions (TransactionID,Amount,PaymentTypeID,DateEffective,BankDate,DateCreated,ReservationID,ContactID) VALUES (2,-40,1,'2026-01-20','2026-01-20','2026-01-20',100,5)",
                "INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,IsPayment,DateCreated) VALUES (2,2,-40,1,'2026-01-20')");
            // Resets the cached venue so one cached by an earlier test is not reused.
            SdlCache.ActiveVenue = null;
        }

        private static void addFebruary()
        {
            TestDatabase.Execute(
                // A POS line, a fee left on the cancelled reservation 101, a taxed charge invoiced on 100, a payment and goods received.
                "INSERT INTO SdTransactions (TransactionID,Amount,ExpenseTypeID,DateEffective,DateCreated,PosTabID) VALUES (10,30,3,'2026-02-05','2026-02-05',3)",
                "INSERT INTO SdTransactions (TransactionID,Amount,ExpenseTypeID,DateEffective,DateCreated,ReservationID) VALUES (11,25,2,'2026-02-06','2026-02-06',101)",
                "INSERT INTO SdTransactions (TransactionID,Amount,ExpenseTypeID,DateEffective,DateCreated,ReservationID,ContactID,Tax1ID,Tax1,Tax1Perc) VALUES (12,50,2,'2026-02-07','2026-02-07',100,5,1,6.52,15)",
                "INSERT INTO SdInvoices (InvoiceID,IssueDate,ReservationID,ContactID,IsCancelled) VALUES (3,'2026-02-07',100,5,0)",
                "INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,DateCreated) VALUES (3,12,50,'2026-02-07')",
                "INSERT INTO SdTransactions (TransactionID,Amount,PaymentTypeID,DateEffective,BankDate,DateCreated,ReservationID,ContactID) VALUES (13,-20,1,'2026-02-10','2026-02-10','2026-02-10',100,5)",
                "INSERT INTO SdlGoodsReceivedHeader (SupplierID,DateTimeReceived,TotalAmount) VALUES (700,'2026-02-11',80),(900,'2026-02-11',5)");
        }

        /// <summary>
        /// Returns the raw scalar. Untagged rows come back as DBNull.Value, which the tests compare
        /// against.
        /// </summary>
        private static object exportID(string pTable, string pWhere)
        {
            return TestDatabase.Scalar("SELECT Pastel_ExportID FROM " + pTable + " WHERE " + pWhere);
        }

        private static object balance(string pColumn, int pID)
        {
            return TestDatabase.Scalar("SELECT " + pColumn + " FROM SdlAccountingExports WHERE AccountingExportID=" + pID);
        }

        [Fact]
        public void TheFirstPeriodTagsHistoryAndCarriesTheOpenInvoicesForward()
        {
            // Rows before the first close are tagged 0, except invoice 2, which is still open and
            // is tagged 1. Sales of 60 is that invoice's 100 less the linked part payment of -40.
            // Close balance = 0 + 60 = 60.
            Assert.True(SdlAccountingExports.Create(mFirstClose, 7));

            Assert.Equal(0, exportID("SdInvoices", "InvoiceID=1"));
            Assert.Equal(1, exportID("SdInvoices", "InvoiceID=2"));
            Assert.Equal(0, exportID("SdTransactions", "TransactionID=1"));
            Assert.Equal(0, exportID("SdTransactions", "TransactionID=2"));
            Assert.Equal(60m, balance("Sales", 1));
            Assert.Equal(0m, balance("Payments", 1));
            Assert.Equal(60m, balance("CloseBalance", 1));

            // A second Create leaves the first period as it is.
            Assert.True(SdlAccountingExports.Create(mSecondClose, 7));
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SdlAccountingExports"));
        }

        [Fact]
        public void TheNextPeriodInvoicesPosAndFeesTagsItsRowsAndCarriesTheBalance()
        {
            Assert.True(SdlAccountingExports.Create(mFirstClose, 7));
            addFebruary();

            Assert.True(SdlAccountingExports.Close(mSecondClose, 7));

            // Two new invoices are expected for period 2, one for the POS line and one for the fee
            // on reservation 101. They are found by their export ID because their numbers come
            // from the sequence.
            Assert.Equal(2L, TestDatabase.Scalar("SELECT COUNT(*) FROM SdInvoices WHERE InvoiceID NOT IN (1,2,3) AND Pastel_ExportID=2"));
            Assert.Equal(101, TestDatabase.Scalar("SELECT I.ReservationID FROM SdInvoices I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID WHERE X.TransactionID=11"));
            foreach (int vID in new[] { 10, 11, 12, 13 })
                Assert.Equal(2, exportID("SdTransactions", "TransactionID=" + vID));
            // The charge gets TaxTypeID 8 from tax 1 in SdlTaxes.
            Assert.Equal(8, TestDatabase.Scalar("SELECT TaxTypeID FROM SdTransactions WHERE TransactionID=12"));
            Assert.Equal(2, exportID("SdlGoodsReceivedHeader", "SupplierID=700"));
            // Supplier 900 has the same number as the venue's AccountID. That receipt is expected
            // to stay untagged and out of Expenses.
            Assert.Equal(DBNull.Value, exportID("SdlGoodsReceivedHeader", "SupplierID=900"));
            Assert.Equal(60m, balance("OpenBalance", 2));
            // Sales 105 = 30 POS + 25 fee + 50 charge. Close balance 145 = open 60 + sales 105 +
            // payments -20. Expenses of 80 do not enter it.
            Assert.Equal(105m, balance("Sales", 2));
            Assert.Equal(-20m, balance("Payments", 2));
            Assert.Equal(80m, balance("Expenses", 2));
            Assert.Equal(145m, balance("CloseBalance", 2));

            // Closing the same date again fails and adds no period.
            Assert.False(SdlAccountingExports.Close(mSecondClose, 7));
            Assert.Equal(2L, TestDatabase.Scalar("SELECT COUNT(*) FROM SdlAccountingExports"));
        }

        [Fact]
        public void ACloseStopsBeforeTaggingWhenATaxIsWrongOrHasNoTaxType()
        {
            Assert.True(SdlAccountingExports.Create(mFirstClose, 7));
            addFebruary();
            // 7 no longer matches 15% inside 50, which is 50 × 15 / 115 ≈ 6.52.
            TestDatabase.Execute("UPDATE SdTransactions SET Tax1=7 WHERE TransactionID=12");

            Assert.False(SdlAccountingExports.Close(mSecondClose, 7));
            Assert.Equal(DBNull.Value, exportID("SdTransactions", "TransactionID=12"));

            // Restores the correct tax amount but removes every tax type, so the second Close
            // fails on the other check. In both cases nothing is tagged and no period is added.
            TestDatabase.Execute("UPDATE SdTransactions SET Tax1=6.52 WHERE TransactionID=12", "UPDATE SdlTaxes SET TaxTypeID=NULL");
            Assert.False(SdlAccountingExports.Close(mSecondClose, 7));
            Assert.Equal(DBNull.Value, exportID("SdTransactions", "TransactionID=12"));
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SdlAccountingExports"));
        }

        [Fact]
        public void RecalcBalancesRebuildsEveryPeriodInOrder()
        {
            Assert.True(SdlAccountingExports.Create(mFirstClose, 7));
            addFebruary();
            Assert.True(SdlAccountingExports.Close(mSecondClose, 7));
            // Every stored balance is wiped so the expected values can only come from
            // RecalcBalances.
            TestDatabase.Execute("UPDATE SdlAccountingExports SET OpenBalance=0,Sales=0,Payments=0,CloseBalance=0");

            Assert.True(SdlAccountingExports.RecalcBalances());

            Assert.Equal(60m, balance("CloseBalance", 1));
            // Period 2 opens at period 1's close of 60, which shows the periods are rebuilt in
            // order.
            Assert.Equal(60m, balance("OpenBalance", 2));
            Assert.Equal(145m, balance("CloseBalance", 2));
        }
    }
}
