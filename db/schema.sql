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
    MiscellaneousFees INT, BirdFeeExpenseTypeID INT,
    AllocateSupervisorPaymentsToWaiter BOOL NOT NULL DEFAULT 0, DefaultRateNameID INT, ESDDeviceID INT,
    DefaultTitleID INT, InterfaceUserID INT, DepositDateType INT);
CREATE TABLE SdlCountries (CountryID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), Code VARCHAR(10));
CREATE TABLE SdlExpenseTypes (ExpenseTypeID INT NOT NULL PRIMARY KEY, Description VARCHAR(200), ShowRefund BOOL NOT NULL DEFAULT 0,
    IsTaxable BOOL NOT NULL DEFAULT 0, IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlTaxes (TaxID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), Percentage DECIMAL(18,4), TaxTypeID INT, LongTaxTypeID INT,
    IsActive BOOL NOT NULL DEFAULT 1);

-- Recipe locks, payout reasons and POS selling options.
CREATE TABLE SsOpenRecipes (OpenRecipeID INT NOT NULL PRIMARY KEY, RecipeID INT, UserID INT);
CREATE TABLE GarletorPayoutReasons (PayoutID INT NOT NULL PRIMARY KEY, Reason VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE GarletorPOSComments (
    POSCommentID INT NOT NULL PRIMARY KEY, POSComment VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1,
    Price DECIMAL(18,2), Quantity INT NOT NULL DEFAULT 0, GroupID INT, ProductID INT, OnlineModifierDescription VARCHAR(200));

-- The ledger: reservations, transactions, invoices and their links, goods received, closes.
CREATE TABLE SdReservations (ReservationID INT NOT NULL PRIMARY KEY, IsActive BOOL NOT NULL DEFAULT 1, ProductID INT, ContactID INT,
    ReservationStatusID INT,
    NoShow BOOL NOT NULL DEFAULT 0, VenueID INT, DateArrival DATETIME, DateDepart DATETIME, DateCreated DATETIME, Remarks VARCHAR(2000),
    Adults SMALLINT NOT NULL DEFAULT 0, Child1 SMALLINT NOT NULL DEFAULT 0, Child2 SMALLINT NOT NULL DEFAULT 0, Child3 SMALLINT NOT NULL DEFAULT 0,
    OtherAccID INT, BookedByContactID INT, RateNameID INT, AccommodationTotal DECIMAL(18,2) NOT NULL DEFAULT 0, AgentID INT,
    PaymentContactID INT, ReferalID INT, MarketCatID INT, UserText1 VARCHAR(200), ReservationText3ID INT, UserText3 VARCHAR(200),
    AgentAsked BOOL NOT NULL DEFAULT 0, IsTempStorage BOOL NOT NULL DEFAULT 0, CustomRateID INT, DepositDateType INT, UserID INT);
CREATE TABLE SdTransactions (
    TransactionID INT NOT NULL PRIMARY KEY, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, Pastel_ExportID INT,
    Cancel_TransactionID INT, PaymentTypeID INT, ExpenseTypeID INT, DateEffective DATETIME, BankDate DATETIME,
    DateCreated DATETIME(3), AccountID INT, ReservationID INT, ContactID INT, CreditNote_InvoiceID INT, PosTabID INT,
    Tax1ID INT, Tax1 DECIMAL(18,2) NOT NULL DEFAULT 0, Tax1Perc DECIMAL(18,4) NOT NULL DEFAULT 0,
    IsLongStay BOOL NOT NULL DEFAULT 0, TaxTypeID INT,
    TransactionType TINYINT UNSIGNED NOT NULL DEFAULT 0, UserID INT, Comments VARCHAR(500), POSComment VARCHAR(2000),
    Quantity SMALLINT NOT NULL DEFAULT 1, UnitPrice DECIMAL(18,2) NOT NULL DEFAULT 0, AmountInclLevies DECIMAL(18,2) NOT NULL DEFAULT 0,
    CostPrice DECIMAL(18,4) NOT NULL DEFAULT 0, CashChangeAmount DECIMAL(18,2) NOT NULL DEFAULT 0, PromotionalValue DECIMAL(18,2) NOT NULL DEFAULT 0,
    TaxLabel VARCHAR(50), PaymentDeviceID INT, CreditCardReference VARCHAR(100), IsExpense BOOL NOT NULL DEFAULT 0, IsCashSale BOOL NOT NULL DEFAULT 0,
    LevyID INT, LevySource_TransactionID INT, ProductID INT, CategoryID INT, SubCategoryID INT, Barcode VARCHAR(50),
    POSTerminalID VARCHAR(50), TerminalID VARCHAR(50), IsPOSPrinted BOOL NOT NULL DEFAULT 0, IsPOSDouble BOOL NOT NULL DEFAULT 0,
    Tip_UserID INT, Tip_AccountID INT, ChargedByUserID INT, RateNameID INT, PackageID INT,
    ReturnedType TINYINT UNSIGNED NOT NULL DEFAULT 0, ReturnedDate DATETIME, ReturnedReason VARCHAR(200),
    StorageAreaID INT, SalesDepartmentID INT, Room_ProductID INT, Modifier_TransactionID INT, ModifierExpenseTranID INT,
    ModifierRuleID INT, PosRateRuleID INT, POSRateRuleLinkID INT, PosRateRuleApplied BOOL NOT NULL DEFAULT 0,
    HasBeenPlated BOOL NOT NULL DEFAULT 0, ProcessMessage VARCHAR(500), StockUpdated BOOL NOT NULL DEFAULT 0,
    StockExcluded BOOL NOT NULL DEFAULT 0, IsStockProcessed BOOL NOT NULL DEFAULT 0, IsTransferred BOOL NOT NULL DEFAULT 0,
    IsPrePaid BOOL NOT NULL DEFAULT 0, FolioTag VARCHAR(10), OriginalReservationID INT, RecipeCredit_TransactionID INT,
    POSTerminalIDs VARCHAR(200), PosRuleCategoryID INT);
CREATE TABLE SdInvoices (
    InvoiceID INT NOT NULL PRIMARY KEY, Pastel_ExportID INT, IssueDate DATETIME, ReservationID INT, AccountID INT,
    ContactID INT, IsCancelled BOOL NOT NULL DEFAULT 0, UserID INT);
CREATE TABLE SxInvoiceTransaction (
    InvoiceID INT NOT NULL, TransactionID INT NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    IsCancelled BOOL NOT NULL DEFAULT 0, IsAllocated BOOL NOT NULL DEFAULT 0, IsPayment BOOL NOT NULL DEFAULT 0,
    DateCreated DATETIME, Pastel_ExportID INT);
CREATE TABLE SdlGoodsReceivedHeader (
    SupplierID INT, DateTimeReceived DATETIME, TotalAmount DECIMAL(18,2) NOT NULL DEFAULT 0,
    Pastel_ExportID INT);
CREATE TABLE SdlAccountingExports (
    AccountingExportID INT NOT NULL PRIMARY KEY, DateClosed DATETIME, UserID INT, OpenBalance DECIMAL(18,2),
    Sales DECIMAL(18,2), Payments DECIMAL(18,2), Expenses DECIMAL(18,2), CloseBalance DECIMAL(18,2));

-- DorraVan: the titles the contact import adds, and the revenue projections it imports.
CREATE TABLE SdlTitles (TitleID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlRevenue (
    RevenueID INT NOT NULL PRIMARY KEY, RevenueDate DATETIME,
    ConfirmedAmount1 DECIMAL(18,2), ConfirmedAmount2 DECIMAL(18,2), ConfirmedAmount3 DECIMAL(18,2), ConfirmedAmount4 DECIMAL(18,2),
    ConfirmedAmount5 DECIMAL(18,2), ConfirmedAmount6 DECIMAL(18,2), ConfirmedAmount7 DECIMAL(18,2), ConfirmedAmount8 DECIMAL(18,2),
    ConfirmedAmount9 DECIMAL(18,2), ConfirmedAmount10 DECIMAL(18,2), ConfirmedAmount11 DECIMAL(18,2), ConfirmedAmount12 DECIMAL(18,2),
    ProvisionalAmount1 DECIMAL(18,2), ProvisionalAmount2 DECIMAL(18,2), ProvisionalAmount3 DECIMAL(18,2), ProvisionalAmount4 DECIMAL(18,2),
    ProvisionalAmount5 DECIMAL(18,2), ProvisionalAmount6 DECIMAL(18,2), ProvisionalAmount7 DECIMAL(18,2), ProvisionalAmount8 DECIMAL(18,2),
    ProvisionalAmount9 DECIMAL(18,2), ProvisionalAmount10 DECIMAL(18,2), ProvisionalAmount11 DECIMAL(18,2), ProvisionalAmount12 DECIMAL(18,2));
-- StandalonePOS: tabs, products and their types, rates, taxes of product and expense types,
-- payment types and devices, users, stock, recipes, terminals and the POS logs.
CREATE TABLE SdPosTabs (
    PosTabID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), UserID INT, ExternalAccountID INT, ExternalReservationID INT,
    CNOrigPosTabID INT, IsClosed BOOL NOT NULL DEFAULT 0, DateClosed DATETIME, SeparatorIndexes VARCHAR(500));
CREATE TABLE SdPosActivityLog (PosTabID INT, UserID INT, DateCreated DATETIME, Activity VARCHAR(2000));
CREATE TABLE SdTransactionLog (TransactionID INT, UserID INT, SupervisorUserID INT, DateCreated DATETIME, Reason VARCHAR(500));
CREATE TABLE SdlUsers (UserID INT NOT NULL PRIMARY KEY, Firstname VARCHAR(100), Lastname VARCHAR(100));
CREATE TABLE SdlProductTypes (ProductTypeID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), PlateControl BOOL NOT NULL DEFAULT 0,
    IsNonAccommodation BOOL NOT NULL DEFAULT 1, Description VARCHAR(500), VenueID INT, IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlProducts (
    ProductID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), Description VARCHAR(500), ProductTypeID INT, SellingOptions VARCHAR(500),
    IsRecipe BOOL NOT NULL DEFAULT 0, IsStockItem BOOL NOT NULL DEFAULT 0, IsSmallProduct BOOL NOT NULL DEFAULT 0,
    IsBulkProduct BOOL NOT NULL DEFAULT 0, SalesQuantity DECIMAL(18,4) NOT NULL DEFAULT 0, MeasurementTypeID INT,
    CostPrice DECIMAL(18,4) NOT NULL DEFAULT 0, IsActive BOOL NOT NULL DEFAULT 1,
    IsTaxable BOOL NOT NULL DEFAULT 0, MasterProductID INT, SubCategoryID INT, MeasurementID INT, Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    NeverSold BOOL NOT NULL DEFAULT 0, CanBePurchased BOOL NOT NULL DEFAULT 0, NeverIssued BOOL NOT NULL DEFAULT 1,
    ReOrderLevel DECIMAL(18,4) NOT NULL DEFAULT 0, BarCode VARCHAR(50));
CREATE TABLE SxProductTypeTax (ProductTypeID INT NOT NULL, TaxID INT NOT NULL);
CREATE TABLE SxExpenseTypeTax (ExpenseTypeID INT NOT NULL, TaxID INT NOT NULL);
CREATE TABLE SdlPaymentTypes (PaymentTypeID INT NOT NULL PRIMARY KEY, Description VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlPaymentDevices (DeviceID INT NOT NULL PRIMARY KEY, DeviceTypeID INT, IPAddress VARCHAR(100), Port INT);
CREATE TABLE SdlRateNames (RateNameID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsPackage BOOL NOT NULL DEFAULT 0);
-- A month's daily rates: Unit and the per-person columns are comma lists of the day prices.
CREATE TABLE SdMonthRates (
    RateNameID INT, ProductID INT, ProductTypeID INT, MonthVal INT, YearVal INT, RateType INT, IsActive BOOL NOT NULL DEFAULT 1,
    Unit VARCHAR(1000), Adultpp VARCHAR(1000), Child1pp VARCHAR(1000), Child2pp VARCHAR(1000), Child3pp VARCHAR(1000));
CREATE TABLE SdStockOnHand (ProductID INT NOT NULL, StorageAreaID INT NOT NULL, Quantity DECIMAL(18,4) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductID, StorageAreaID));
CREATE TABLE SdStockMovements (
    ProductID INT, StorageAreaID INT, Quantity DECIMAL(18,4), CostPrice DECIMAL(18,4), UserID INT, TransactionID INT,
    Reference VARCHAR(200), Comment VARCHAR(500), DateCreated DATETIME);
CREATE TABLE SdStockLoss (
    StockLossID INT NOT NULL PRIMARY KEY, TransactionID INT, ProductID INT, StorageAreaID INT, SalesDepartmentID INT, PosTabID INT,
    Quantity DECIMAL(18,4), Reason VARCHAR(500), DateCreated DATETIME);
-- A recipe's ingredients (RecipeID is the recipe's ProductID) and the cost of each when a recipe line was charged.
CREATE TABLE SdlRecipeProducts (RecipeID INT NOT NULL, ProductID INT NOT NULL, Quantity DECIMAL(18,4) NOT NULL DEFAULT 0,
    DateFrom DATETIME, DateTo DATETIME, CostPrice DECIMAL(18,4) NOT NULL DEFAULT 0);
CREATE TABLE SxRecipeTransactionCost (TransactionID INT NOT NULL, ProductID INT NOT NULL, CostPrice DECIMAL(18,4) NOT NULL DEFAULT 0);
CREATE TABLE SxTerminalCategories (TerminalID INT NOT NULL, CategoryID INT NOT NULL, StorageAreaID INT);

USE suite_contacts;
CREATE TABLE SdAccounts (AccountID INT NOT NULL PRIMARY KEY, Name VARCHAR(200),
    AccountTypeID INT, CountryID INT, AccountNumber VARCHAR(50), VATRegNumber VARCHAR(50), Taxed BOOL NOT NULL DEFAULT 0, TelNo VARCHAR(50),
    FaxNo VARCHAR(50), EmailAddress VARCHAR(200), AddressPostalCntryID INT, AddressPostalProv VARCHAR(100), AddressPostalCity VARCHAR(100),
    AddressPostalAddress VARCHAR(500), AddressPostalCode VARCHAR(20), AddressWorkCntryID INT, AddressWorkProv VARCHAR(100),
    AddressWorkCity VARCHAR(100), AddressWorkAddress VARCHAR(500), AddressWorkCode VARCHAR(20), VenueID INT, IsActive BOOL NOT NULL DEFAULT 1,
    UserID INT);
CREATE TABLE SdContacts (ContactID INT NOT NULL PRIMARY KEY, Firstname VARCHAR(100), Lastname VARCHAR(100),
    TitleID INT, AnniversaryDate DATETIME, Birthdate DATETIME, EmailAddress VARCHAR(200), TelNumberWork VARCHAR(50), FaxNumberWork VARCHAR(50),
    TelNumberCell VARCHAR(50), TelNumberHome VARCHAR(50), Comment VARCHAR(2000), AccountID INT, ContactTypeID INT, CountryID INT,
    DateCreated DATETIME, IDNo VARCHAR(50), PassportNo VARCHAR(50), GuestConsent BOOL NOT NULL DEFAULT 0, IsActive BOOL NOT NULL DEFAULT 1,
    ContactText1ID INT, ContactText2ID INT, RedFlag BOOL NOT NULL DEFAULT 0, AddressWorkAddress VARCHAR(500),
    AddressPostalCntryID INT, AddressPostalCntry VARCHAR(100), AddressPostalProv VARCHAR(100), AddressPostalCity VARCHAR(100),
    AddressPostalAddress VARCHAR(500), AddressPostalCode VARCHAR(20), AddressHomeCntryID INT, AddressHomeCntry VARCHAR(100),
    AddressHomeProv VARCHAR(100), AddressHomeCity VARCHAR(100), AddressHomeAddress VARCHAR(500), AddressHomeCode VARCHAR(20), VenueID INT,
    UserID INT);
USE suite;

-- TorteBex: the contacts report, promotional loss, recipe products and the reservation export.
-- A reservation's guests in the order they were added; the Garletor names are the Sdl tables
-- under the names the reports use.
CREATE TABLE SxReservationContacts (ReservationContactID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, ReservationID INT, ContactID INT);
CREATE TABLE SxPOSRateRules (LinkID INT NOT NULL PRIMARY KEY, ReplaceValue2 DECIMAL(18,4));
CREATE TABLE SdlReferals (ReferalID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlMarketCategories (MarketCategoryID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlReservationTextThrees (ReservationText3ID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE VIEW GarletorProducts AS SELECT * FROM SdlProducts;
CREATE VIEW GarletorProductTypes AS SELECT * FROM SdlProductTypes;
CREATE VIEW GarletorTaxes AS SELECT * FROM SdlTaxes;
-- TorteBex's imports: custom rates, sub-categories, the measures products are sold in, the
-- products of each rate name, levies, the GL code mappings, the POS revenue IDs and the goods
-- received lines that make a product purchased.
CREATE TABLE SdCustomRates (CustomRateID INT NOT NULL PRIMARY KEY, RateType INT, Adultpp DECIMAL(18,2));
CREATE TABLE SdlSubCategories (SubCategoryID INT NOT NULL PRIMARY KEY, ProductTypeID INT, Name VARCHAR(200), Description VARCHAR(500),
    IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlProductVolumes (VolumeID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), AmountInML INT);
CREATE TABLE SdlProductWeights (WeightID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), AmountInMG INT);
CREATE TABLE SxRateNameProducts (RateNameID INT NOT NULL, ProductID INT NOT NULL);
CREATE TABLE SdlLevies (LevyID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlGLCodes (GLType INT NOT NULL, RowFilter INT NOT NULL, ID INT NOT NULL, CategoryID INT, Name VARCHAR(200), ProductTypeName VARCHAR(200),
    GLAccount VARCHAR(50), GLAccountDescription VARCHAR(200), GLAccountType VARCHAR(50));
CREATE TABLE SdlPOSRevenueIDs (POSRevenueID INT NOT NULL PRIMARY KEY, Name VARCHAR(200), IsActive BOOL NOT NULL DEFAULT 1);
CREATE TABLE SdlGoodsReceivedLines (ProductID INT NOT NULL);
USE suite_contacts;
CREATE TABLE SdlTitles (TitleID INT NOT NULL PRIMARY KEY, Name VARCHAR(100), IsActive BOOL NOT NULL DEFAULT 1);
CREATE VIEW GarletorTitles AS SELECT * FROM SdlTitles;
CREATE TABLE GarletorContactTypes (ContactTypeID INT NOT NULL PRIMARY KEY, Name VARCHAR(100));
CREATE VIEW SlCountries AS SELECT CountryID, Name FROM suite.SdlCountries;
-- Contact profiles: the instances of each profile class, and the contacts that hold them.
CREATE TABLE SdlProfileInstances (ProfileInstanceID INT NOT NULL PRIMARY KEY, ProfileClassID INT, Name VARCHAR(200));
CREATE TABLE SxContactProfileInstance (ContactID INT NOT NULL, ProfileInstanceID INT NOT NULL);
USE suite;
