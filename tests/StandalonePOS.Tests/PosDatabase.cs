/*
 * Seeds one fixed venue in the test database before each POS test and gives the tests short
 * queries to check what was written. The constructor first hands every table a test can touch to
 * TestDatabase.Clear, then inserts the seed rows, then resets static state.
 */
using System;
using BelraBex;
using RemoteReservations;
using StandalonePOS;
using Suite.Tests;

namespace StandalonePOS.Tests
{
    /// <summary>
    /// Each POS test starts from the same venue: VAT 15 % on category 3 and on discounts and tips
    /// (discounts taxable), cash (1) and card (2) payments, users 5 (owner of tab 7) and 6, and
    /// transaction ids from 1000 on so that the rows a test inserts keep below them.
    /// </summary>
    public abstract class PosDatabase
    {
        protected PosDatabase()
        {
            // The tables are cleared before the inserts below because those rows use fixed keys
            // and would otherwise meet rows left by an earlier test.
            TestDatabase.Clear("SdTransactions", "SdPosTabs", "SdPosActivityLog", "SdTransactionLog", "SdlProducts", "SdlProductTypes", "SxProductTypeTax",
                "SxExpenseTypeTax", "SdlTaxes", "SdlExpenseTypes", "SdlPaymentTypes", "SdlPaymentDevices", "SdlRateNames", "SdMonthRates", "SdlUsers",
                "SdlVenues", "SdReservations", "SdStockOnHand", "SdStockMovements", "SdStockLoss", "SdlRecipeProducts", "SxRecipeTransactionCost",
                "SxTerminalCategories", "suite_contacts.SdAccounts", "suite_contacts.SdContacts", "SsSequences");
            TestDatabase.Execute(
                "INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdTransactions',1000)",
                "INSERT INTO SdlTaxes (TaxID,Name,Percentage) VALUES (1,'VAT',15)",
                "INSERT INTO SxProductTypeTax (ProductTypeID,TaxID) VALUES (3,1)",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID,Description,IsTaxable) VALUES (1,'Discount',1),(2,'Gratuity',1)",
                "INSERT INTO SxExpenseTypeTax (ExpenseTypeID,TaxID) VALUES (1,1),(2,1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID,Description) VALUES (1,'Cash'),(2,'Card')",
                "INSERT INTO SdlUsers (UserID,Firstname,Lastname) VALUES (5,'Sam','Waiter'),(6,'Sue','Super')",
                "INSERT INTO SdPosTabs (PosTabID,Name,UserID) VALUES (7,'Table 7',5)");
            // Static caches and fake device settings outlive a test instance, so they are reset
            // here; otherwise values from an earlier test would carry into this one.
            SdlCache.ActiveVenue = null;
            SdlCache.ExpenseTypes = null;
            SdlCache.PaymentTypes = null;
            SdlCache.Products = null;
            SdlCache.PaymentDevices = null;
            SdlCache.SocketConnections = null;
            PayBayInterface.DeclineCards = false;
            PayBayInterface.DeviceTip = 0;
            SemperRemoteReservations.Active = false;
            SemperRemoteReservations.Accounts.Clear();
        }

        /// <summary>The columns of the rows pWhere selects, '|' between columns and ' / ' between rows.</summary>
        protected static string Rows(string pColumns, string pWhere)
        {
            // Rows are ordered by TransactionID so the text is stable; for example,
            // Rows("Amount,UserID", "PosTabID=7") over two rows gives "10.00|5 / 5.00|5".
            // CONCAT_WS skips NULL columns, so a NULL drops out instead of leaving an empty slot.
            return TestDatabase.Scalar("SELECT GROUP_CONCAT(CONCAT_WS('|'," + pColumns + ") ORDER BY TransactionID SEPARATOR ' / ') FROM SdTransactions WHERE " + pWhere).ToString();
        }

        protected static decimal Dec(string pSQL)
        {
            // pSQL is a whole query here, unlike Rows and Count, which build theirs from parts.
            return Convert.ToDecimal(TestDatabase.Scalar(pSQL));
        }

        protected static long Count(string pTable, string pWhere)
        {
            // COUNT(*) comes back as a BIGINT, so the result is read as a long.
            return Convert.ToInt64(TestDatabase.Scalar("SELECT COUNT(*) FROM " + pTable + " WHERE " + pWhere));
        }
    }
}
