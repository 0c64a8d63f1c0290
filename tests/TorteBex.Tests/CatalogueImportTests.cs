/*
 * Tests importing uploaded spreadsheets into the catalogue: company rows become accounts, product
 * rows become products with their categories, sub-categories and rates, and a GL sheet is merged
 * with the saved GL codes. Sheets are built with the shared Sheet and Row helpers, passed to
 * ImportDatabaseActivities, and the saved rows are read back through Db as pipe-joined strings.
 * New rows take their IDs from the sequences seeded in the constructor.
 */
using System;
using System.Linq;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using Suite.Tests;
using TorteBex.Database_Imports;
using Xunit;
using static Suite.Tests.Sheets;

namespace TorteBex.Tests
{
    public class CatalogueImportTests : TorteDatabase
    {
        /// <summary>
        /// New accounts and products start at ID 1000, and new categories and sub-categories at
        /// 100; every assertion below relies on these numbers.
        /// </summary>
        public CatalogueImportTests()
        {
            TestDatabase.Execute("INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdAccounts',1000),('SdlProductTypes',100),('SdlSubCategories',100),('SdlProducts',1000)");
        }

        [Fact]
        public void EachCompanyRowIsSavedAsAnAccountAndOnlySpreadsheetsAreRead()
        {
            string[] vHeader = { "Name", "Country", "Account No", "VAT No", "Tel", "Fax", "Email", "Postal Country", "Postal Province", "Postal City", "Postal Address", "Postal Code",
                "Work Country", "Work Province", "Work City", "Work Address", "Work Code" };
            string[] vAcme = { "Acme", "South Africa", "AC01", "4001", "011 1", "011 2", "info@acme.com", "Namibia", "Khomas", "Windhoek", "PO Box 1", "9000",
                "South Africa", "Gauteng", "Pretoria", "1 Main Rd", "0002" };

            // A CSV file is rejected whatever it holds, so nothing is saved from it.
            Assert.False(ImportDatabaseActivities.PostImportedFile(Sheet("companies.csv", vAcme), ImportedDocTypes.Company, 7));
            // The NONAME row fills only the Account No column and is skipped. Beta spells its
            // country in lower case.
            Assert.True(ImportDatabaseActivities.PostImportedFile(Sheet("companies.xlsx", vHeader, vAcme, Row(17, 2, "NONAME"), Row(17, 0, "Beta", 1, "south africa")), ImportedDocTypes.Company, 7));

            // A country name must match exactly.
            Assert.Equal("1000|Acme|3|1|1 / 1001|Beta|3|0|0",
                Db("AccountID,Name,AccountTypeID,Taxed,IFNULL(CountryID,'-')", "suite_contacts.SdAccounts ORDER BY AccountID"));
            // Namibia resolves to 2 and South Africa to 1. The venue is 1, and the user is the 7
            // passed to the import.
            Assert.Equal("AC01|4001|011 1|011 2|info@acme.com|2|Khomas|Windhoek|PO Box 1|9000|1|Gauteng|Pretoria|1 Main Rd|0002|1|7",
                Db("AccountNumber,VATRegNumber,TelNo,FaxNo,EmailAddress,AddressPostalCntryID,AddressPostalProv,AddressPostalCity,AddressPostalAddress,AddressPostalCode," +
                "AddressWorkCntryID,AddressWorkProv,AddressWorkCity,AddressWorkAddress,AddressWorkCode,VenueID,UserID", "suite_contacts.SdAccounts WHERE Name='Acme'"));
        }

        [Fact]
        public void ProductsAreSavedWithTheirCategoriesAndTheSellableOnesArePricedOnTheFirstRateNameWhenTheDefaultIsMissing()
        {
            // The venue's default rate name 2 does not exist, so Rack (1) is the only one to fall
            // back to. Beer already exists under Drinks (4).
            TestDatabase.Execute(
                "UPDATE SdlVenues SET DefaultRateNameID=2",
                "INSERT INTO SdlRateNames (RateNameID,Name) VALUES (1,'Rack')",
                "INSERT INTO SxRateNameProducts (RateNameID,ProductID) VALUES (1,11)",
                "INSERT INTO SdlProductTypes (ProductTypeID,Name) VALUES (4,'Drinks')",
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID) VALUES (11,'Beer',4)",
                "INSERT INTO SdlProductVolumes (VolumeID,Name,AmountInML) VALUES (1,'Unspecified',0),(2,'750 ml',750)");

            // The first row is the header. The Burger row fills price, cost, flags and bar code.
            // The beer row matches an existing product despite its case and trailing space. Rum
            // has no price, Gin names a 750 ml volume, and the last row has no product name.
            ImportedProductsStruct vResult = ImportDatabaseActivities.ImportProducts(Sheet("products.xlsx",
                Row(15, 0, "Category", 1, "Sub Category", 2, "Product Name", 3, "Description", 4, "Price"),
                Row(15, 0, "Food", 1, "Burgers", 2, "Burger", 3, "Beef burger", 4, "50", 5, "20", 6, "x", 7, "x", 9, "x", 14, "600100"),
                Row(15, 0, "drinks", 2, "beer ", 4, "30", 6, "x"),
                Row(15, 0, "Drinks", 1, "Spirits", 2, "Rum", 5, "150", 7, "x", 9, "x", 11, "x", 12, "v"),
                Row(15, 0, "Drinks", 1, "Spirits", 2, "Gin", 4, "60", 6, "x", 12, "Vol", 13, "750 ml"),
                Row(15, 0, "Drinks", 3, "No name")), ImportedDocTypes.Contact, 7);

            // The No name row adds nothing.
            Assert.Equal(new[] { "Burger", "Rum", "Gin" }, vResult.AddedProducts.Select(p => p.Name));
            // The existing product keeps the name as the sheet spells it and is not added again.
            Assert.Equal(new[] { "beer " }, vResult.ExistingProducts.Select(p => p.Name));
            // 'drinks' matches Drinks without regard to case; only Food is new, taking the seeded
            // 100.
            Assert.Equal("4|Drinks / 100|Food", Db("ProductTypeID,Name", "SdlProductTypes ORDER BY ProductTypeID"));
            Assert.Equal("100|100|Burgers / 101|4|Spirits", Db("SubCategoryID,ProductTypeID,Name", "SdlSubCategories ORDER BY SubCategoryID"));
            // Rum is a bulk liquid (never sold, issued as a stock item), Gin is sold by the 750 ml bottle.
            Assert.Equal("1000|Burger|Beef burger|100|100|50.00|20.0000|0|1|1|1|0|0|600100 / 1001|Rum|Rum|4|101|0.00|150.0000|1|1|0|1|1|1|- / " +
                "1002|Gin|Gin|4|101|60.00|0.0000|0|0|1|0|0|1|-",
                Db("ProductID,Name,Description,ProductTypeID,SubCategoryID,Price,CostPrice,NeverSold,CanBePurchased,NeverIssued,IsStockItem,IsBulkProduct,IFNULL(MeasurementTypeID,'-'),IFNULL(BarCode,'-')",
                "SdlProducts WHERE ProductID>=1000 ORDER BY ProductID"));
            // Rum has no volume, so it stays at 1 with a sales quantity of 0. Gin's '750 ml' picks
            // volume 2 and a sales quantity of 750.
            Assert.Equal("1|0.0000 / 2|750.0000", Db("MeasurementID,SalesQuantity", "SdlProducts WHERE ProductID IN (1001,1002) ORDER BY ProductID"));
            // Burger and Gin join Rack next to the existing Beer. Rum, never sold, does not.
            Assert.Equal("11 / 1000 / 1002", Db("ProductID", "SxRateNameProducts WHERE RateNameID=1 ORDER BY ProductID"));
            // The Burger gets twelve active month rates at its price of 50.00.
            Assert.Equal("12|50.00", Db("COUNT(*),MAX(LEFT(Unit,5))", "SdMonthRates WHERE ProductID=1000 AND RateNameID=1 AND IsActive=1"));
            // Exactly one of those twelve rates falls in the current month and year.
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SdMonthRates WHERE ProductID=1000 AND MonthVal=" + DateTime.Today.Month + " AND YearVal=" + DateTime.Today.Year));
        }

        [Fact]
        public void TheGLCodesOfTheSheetAreMergedWithTheSavedOnes()
        {
            // Food counts as non-accommodation and Rooms does not. Old is inactive and Rum can be
            // purchased. Cash and Discount already have saved GL codes.
            TestDatabase.Execute(
                "INSERT INTO SdlProductTypes (ProductTypeID,Name,IsNonAccommodation) VALUES (3,'Food',1),(4,'Rooms',0)",
                "INSERT INTO SdlSubCategories (SubCategoryID,ProductTypeID,Name) VALUES (5,3,'Burgers')",
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID,SubCategoryID,NeverSold,CanBePurchased,IsActive) VALUES (10,'Burger',3,5,0,0,1),(1001,'Rum',3,NULL,0,1,1),(12,'Old',3,NULL,0,0,0)",
                "INSERT INTO SdlLevies (LevyID,Name) VALUES (1,'Tourism')",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID,Description) VALUES (1,'Cash')",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID,Description) VALUES (1,'Discount')",
                "INSERT INTO SdlGLCodes (GLType,RowFilter,ID,Name,GLAccount) VALUES (3,3,1,'Cash','1000'),(4,4,1,'Discount','5000')");

            // The Type column picks the kind of code: 1 product, 2 levy, 3 payment, 5 category, 6
            // sub-category. Card has no type and no payment type to match.
            SdlGLCodesWeb vCodes = ImportDatabaseActivities.ImportGLCodes(Sheet("gl.xlsx",
                new[] { "Code", "GL Account", "Description", "Level", "Type" },
                new[] { "Burger", "4000", "Food sales", "Income", "1" },
                new[] { "Rum", "4200", "Bar sales", "Income", "1" },
                new[] { "Rum (Purchases)", "6000", "Bar purchases", "Expense", "1" },
                new[] { "Old", "4100", "", "", "1" },
                new[] { "Tourism", "2200", "Levies", "Liability", "2" },
                new[] { "Cash", "1100", "Cash on hand", "Asset", "3" },
                new[] { "Food", "4000", "Food sales", "Income", "5" },
                new[] { "Rooms", "4500", "", "", "5" },
                new[] { "Burgers", "4010", "", "", "6" },
                new[] { "Card", "1200", "", "", "" }));

            // Rum gets a sales row (filter 2) and a purchases row (filter 5). Old, Rooms and Card
            // are dropped. Cash takes the sheet's account 1100, and Discount, absent from the
            // sheet, keeps 5000.
            Assert.Equal(new[] { "1|2|10|Burger|4000|Food sales|Income|Food", "1|2|1001|Rum|4200|Bar sales|Income|Food", "1|5|1001|Rum (Purchases)|6000|Bar purchases|Expense|Food", "2|2|1|Tourism|2200|Levies|Liability|",
                "3|3|1|Cash|1100|Cash on hand|Asset|", "4|4|1|Discount|5000|||", "5|6|3|Food|4000|Food sales|Income|", "6|9|5|Burgers|4010|||" },
                vCodes.TableData.Select(G => G.GLType + "|" + G.RowFilter + "|" + G.ID + "|" + G.Name + "|" + G.GLAccount + "|" + G.GLAccountDescription + "|" + G.GLAccountType + "|" + G.ProductTypeName));
            // The Burgers sub-category row carries its category, Food (3).
            Assert.Equal(3, vCodes.TableData.Last().CategoryID);
            // A sheet of which no row matches keeps the saved codes.
            Assert.Equal(new[] { "3|Cash|1000", "4|Discount|5000" }, ImportDatabaseActivities.ImportGLCodes(Sheet("gl.xlsx",
                new[] { "Code", "GL Account", "Description", "Level", "Type" }, new[] { "Nothing", "4000", "", "", "1" })).TableData.Select(G => G.GLType + "|" + G.Name + "|" + G.GLAccount));
        }

        [Fact]
        public void ASubCategoryNamedAsOneOfAnotherCategoryIsAddedUnderItsOwn()
        {
            // Specials exists only under Drinks (4).
            TestDatabase.Execute(
                "INSERT INTO SdlProductTypes (ProductTypeID,Name) VALUES (3,'Food'),(4,'Drinks')",
                "INSERT INTO SdlSubCategories (SubCategoryID,ProductTypeID,Name) VALUES (5,4,'Specials')");

            ImportDatabaseActivities.ImportProducts(Sheet("products.xlsx", Row(15, 0, "Category", 1, "Sub Category", 2, "Product Name"), Row(15, 0, "Food", 1, "Specials", 2, "Stew")), ImportedDocTypes.Contact, 7);

            // Food gets its own Specials (100) instead of reusing the Drinks one.
            Assert.Equal("5|4|Specials / 100|3|Specials", Db("SubCategoryID,ProductTypeID,Name", "SdlSubCategories ORDER BY SubCategoryID"));
            Assert.Equal("3|100", Db("ProductTypeID,SubCategoryID", "SdlProducts WHERE Name='Stew'"));
        }
    }
}
