-- The suite's databases on MariaDB, which stands in for SQL Server: the venue database (suite)
-- and the shared contact database (suite_contacts). Every table and column that a job reads or
-- writes, with the types that the reads imply. db/start.sh loads it anew.
DROP DATABASE IF EXISTS suite;
DROP DATABASE IF EXISTS suite_contacts;
CREATE DATABASE suite;
CREATE DATABASE suite_contacts;
USE suite;

-- Next unused id of each table (GarletorSequence, GetnextValueSequence).
CREATE TABLE SsSequences (TableName VARCHAR(100) NOT NULL PRIMARY KEY, NextValue INT NOT NULL);

-- The venue's settings (SdlCache.ActiveVenue) and the look-ups the cache holds.
CREATE TABLE SdlVenues (
    VenueID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), AccountID INT, ContactDatabaseName VARCHAR(100),
    VoucherHeader INT, VoucherHeaderNonTax INT, VoucherHeaderZeroTax INT, GiftVoucherExpenseTypeID INT,
    MiscellaneousFees INT, BirdFeeExpenseTypeID INT);
CREATE TABLE SdlCountries (CountryID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), Code VARCHAR(10));
CREATE TABLE SdlExpenseTypes (ExpenseTypeID INT NOT NULL PRIMARY KEY, Description VARCHAR(200), ShowRefund BOOL NOT NULL DEFAULT 0);
CREATE TABLE SdlTaxes (TaxID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), Percentage DECIMAL(18,4), TaxTypeID INT, LongTaxTypeID INT);

-- Recipe locks, payout reasons and POS selling options.
CREATE TABLE SsOpenRecipes (OpenRecipeID INT NOT NULL PRIMARY KEY, RecipeID INT, UserID INT);
CREATE TABLE GarletorPayoutReasons (PayoutID INT NOT NULL PRIMARY KEY, Reason VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE GarletorPOSComments (
    POSCommentID INT NOT NULL PRIMARY KEY, POSComment VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1,
    Price DECIMAL(18,2), Quantity INT NOT NULL DEFAULT 0, GroupID INT, ProductID INT, OnlineModifierDescription VARCHAR(200));

-- The ledger: reservations, transactions, invoices and their links, goods received, closes.
CREATE TABLE SdReservations (ReservationID INT NOT NULL PRIMARY KEY, IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdTransactions (
    TransactionID INT NOT NULL PRIMARY KEY, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, Pastel_ExportID INT,
    Cancel_TransactionID INT, PaymentTypeID INT, ExpenseTypeID INT, DateEffective DATETIME, BankDate DATETIME,
    DateCreated DATETIME, AccountID INT, ReservationID INT, ContactID INT, CreditNote_InvoiceID INT, PosTabID INT,
    Tax1ID INT, Tax1 DECIMAL(18,2) NOT NULL DEFAULT 0, Tax1Perc DECIMAL(18,4) NOT NULL DEFAULT 0,
    IsLongStay BOOL NOT NULL DEFAULT 0, TaxTypeID INT);
CREATE TABLE SdInvoices (
    InvoiceID INT NOT NULL PRIMARY KEY, Pastel_ExportID INT, IssueDate DATETIME, ReservationID INT, AccountID INT,
    ContactID INT, IsCancelled BOOL NOT NULL DEFAULT 0, UserID INT);
CREATE TABLE SxInvoiceTransaction (
    InvoiceID INT NOT NULL, TransactionID INT NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    IsCancelled BOOL NOT NULL DEFAULT 0, IsAllocated BOOL NOT NULL DEFAULT 0, IsPayment BOOL NOT NULL DEFAULT 0,
    DateCreated DATETIME, Pastel_ExportID INT);
CREATE TABLE SdlGoodsReceivedHeader (
    GoodsReceivedID INT NOT NULL PRIMARY KEY, SupplierID INT, DateTimeReceived DATETIME, TotalAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    Pastel_ExportID INT);
CREATE TABLE SdlAccountingExports (
    AccountingExportID INT NOT NULL PRIMARY KEY, DateClosed DATETIME, UserID INT, OpenBalance DECIMAL(18,2),
    Sales DECIMAL(18,2), Payments DECIMAL(18,2), Expenses DECIMAL(18,2), CloseBalance DECIMAL(18,2));

-- 001_DorraVan: the titles the contact import adds, and the revenue projections it imports.
CREATE TABLE SdlTitles (TitleID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlRevenue (
    RevenueID INT NOT NULL PRIMARY KEY, RevenueDate DATETIME,
    ConfirmedAmount1 DECIMAL(18,2), ConfirmedAmount2 DECIMAL(18,2), ConfirmedAmount3 DECIMAL(18,2), ConfirmedAmount4 DECIMAL(18,2),
    ConfirmedAmount5 DECIMAL(18,2), ConfirmedAmount6 DECIMAL(18,2), ConfirmedAmount7 DECIMAL(18,2), ConfirmedAmount8 DECIMAL(18,2),
    ConfirmedAmount9 DECIMAL(18,2), ConfirmedAmount10 DECIMAL(18,2), ConfirmedAmount11 DECIMAL(18,2), ConfirmedAmount12 DECIMAL(18,2),
    ProvisionalAmount1 DECIMAL(18,2), ProvisionalAmount2 DECIMAL(18,2), ProvisionalAmount3 DECIMAL(18,2), ProvisionalAmount4 DECIMAL(18,2),
    ProvisionalAmount5 DECIMAL(18,2), ProvisionalAmount6 DECIMAL(18,2), ProvisionalAmount7 DECIMAL(18,2), ProvisionalAmount8 DECIMAL(18,2),
    ProvisionalAmount9 DECIMAL(18,2), ProvisionalAmount10 DECIMAL(18,2), ProvisionalAmount11 DECIMAL(18,2), ProvisionalAmount12 DECIMAL(18,2));
