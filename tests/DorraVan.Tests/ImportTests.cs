/*
 * Drives the ClosedXML importers with spreadsheets written on the fly and checks what each one
 * saves to the in-memory service client or the test database. Each row is given as a width
 * followed by column index and value pairs, so the positions in each test are the layout the
 * importer reads. Answering collects the dialogs an import shows, so the exact messages can be
 * asserted. Where an import takes new IDs from SsSequences, the sequence row is set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SdlBase;
using SdlBase.SemperWCF;
using Suite.Tests;
using Xunit;
using static DorraVan.Tests.Desk;
using static Suite.Tests.Dialogs;
using static Suite.Tests.Sheets;

namespace DorraVan.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// A new server per test instance keeps products, contacts and accounts from leaking
        /// between tests.
        /// </summary>
        private readonly SemperServiceClient mServer = NewServer();
        private readonly ClosedXML mExcel = new ClosedXML("Import");

        [Fact]
        public void GlCodesComeBackAsATableOfTwentyTwoColumns()
        {
            // Row 0 is the header and the importer keeps it, so the table has two rows with the
            // data in row 1.
            string lPath = WriteSheet(Row(22, 0, "Code", 21, "Group"), Row(22, 0, "4000", 1, "Sales", 21, "Income"));

            DataTable lTable = mExcel.ImportGlCodes(lPath);

            Assert.Equal(22, lTable.Columns.Count);
            Assert.Equal(2, lTable.Rows.Count);
            Assert.Equal(new object[] { "4000", "Sales", "Income" }, new[] { lTable.Rows[1][0], lTable.Rows[1][1], lTable.Rows[1][21] });
        }

        [Fact]
        public void ContactsAreSavedWithNewTitlesReservationsAndAgents()
        {
            TestDatabase.Clear("SdlTitles");
            // Only Mr exists and the SdlTitles sequence starts at 10, so a newly created title
            // must get ID 10.
            TestDatabase.Execute("INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (1,'Mr',1)",
                "DELETE FROM SsSequences WHERE TableName='SdlTitles'", "INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdlTitles',10)");
            mServer.ActiveVenue.DefaultTitleID = 1;
            mServer.Countries.Add(new SdlCountry { ID = 1, Name = "South Africa" });
            mServer.Products.Add(new SdhProduct { ProductID = 1, Name = "Room 1" });
            mServer.MarketCategories.Add(new SdlMarketCategory { MarketCategoryID = 3, Name = "Leisure", IsActive = true });
            mServer.ReservationText3s.Add(new SdlReservationTextThree { ReservationText3ID = 4, Name = "Sea view", IsActive = true });
            // Column 25 holds the reservation status and column 21 the adults. The second data row
            // leaves the adults blank and uses status 9.
            string lPath = WriteSheet(Row(37, 0, "Title", 1, "First Name", 2, "Last Name", 20, "Room", 31, "Agent First Name"),
                Row(37, 0, "Dr", 1, "Ann", 2, "Smith", 6, "ann@mail.test", 8, "South Africa", 10, "Cape Town", 11, "1 Main Rd", 13, "Atlantis", 15, "Deep", 16, "2 Side St",
                    18, "05/03/2024", 19, "08/03/2024", 20, "Room 1", 21, "2", 25, "1", 26, "Leisure", 27, "VIP", 28, "Sea view", 29, "Late", 31, "Tom", 32, "Travel"),
                Row(37, 0, "Dr", 1, "Bob", 2, "Jones", 18, "06/03/2024", 19, "07/03/2024", 20, "Room 1", 25, "9"));

            List<string> lMessages = Answering(() => mExcel.ImportContacts(lPath));

            Assert.Equal(new[] { "Semper: Contacts imported successfully" }, lMessages);
            // Dr is created only once, with ID 10 and active, even though both rows use it.
            Assert.Equal("10:1", TestDatabase.Scalar("SELECT GROUP_CONCAT(TitleID,':',IsActive) FROM SdlTitles WHERE Name='Dr'"));
            // The agent's contact, named from column 32, is saved between the two guests.
            Assert.Equal(new[] { "Smith", "Travel", "Jones" }, mServer.Contacts.Select(c => c.Lastname));
            SdlContact lAnn = mServer.Contacts.Single(c => c.Lastname == "Smith");
            Assert.Equal(10, lAnn.TitleID);
            Assert.Equal(new object[] { 1, "Cape Town", "", "2 Side St" }, new object[] { lAnn.AddressPostalCntryID, lAnn.AddressPostalCity, lAnn.AddressHomeCity, lAnn.AddressHomeAddress });
            SdhReservation lFirst = mServer.Reservations.Single(r => r.ContactID == lAnn.ContactID);
            // The dates are read day first. Leisure and Sea view resolve to IDs 3 and 4, and
            // status 1 keeps the reservation out of temp storage.
            Assert.Equal(new object[] { 1, new DateTime(2024, 3, 5), new DateTime(2024, 3, 8), (short)2, (short)0, 1, 3, "VIP", 4, "Late", false },
                new object[] { lFirst.ProductID, lFirst.DateArrival, lFirst.DateDeparture, lFirst.Adults, lFirst.Child1, lFirst.ReservationStatusID, lFirst.MarketCatID, lFirst.UserText1, lFirst.ReservationText3ID, lFirst.UserText3, lFirst.IsTempStorage });
            Assert.Equal(new[] { "Ann", "Tom" }, lFirst.Contacts.Select(c => c.Firstname));
            // The agent had no title, so it gets the venue's DefaultTitleID of 1.
            Assert.Equal(1, lFirst.Contacts[1].TitleID);
            SdhReservation lSecond = mServer.Reservations.Single(r => r != lFirst);
            // Status 9 is stored as 0 with IsTempStorage set, a blank adult count becomes 1, and
            // the existing title 10 is reused.
            Assert.Equal(new object[] { true, 0, (short)1, 10 }, new object[] { lSecond.IsTempStorage, lSecond.ReservationStatusID, lSecond.Adults, lSecond.Contacts[0].TitleID });
            Assert.Equal(new[] { "Bob" }, lSecond.Contacts.Select(c => c.Firstname));
        }

        [Fact]
        public void StockTakeCountsAreRecordedInStoredUnitsAndTheScheduleCompleted()
        {
            mServer.Products.AddRange(new[] {
                new SdhProduct { ProductID = 1, Name = "Vodka", IsActive = true, IsStockItem = true, MeasurementTypeID = 1, IsBulkProduct = true },
                new SdhProduct { ProductID = 2, Name = "Lager", IsActive = true, IsStockItem = true },
                new SdhProduct { ProductID = 3, Name = "Wine", IsActive = true, IsStockItem = true, MeasurementTypeID = 1, SalesQuantity = 750 },
                new SdhProduct { ProductID = 4, Name = "Wine glass", IsActive = true, IsSmallProduct = true, MeasurementTypeID = 1, SalesQuantity = 150 } });
            // Products 1 to 3 are on schedule 12. The wine glass is counted only as the small
            // product of the wine row.
            mServer.StockTakeSchedules.Add(new SemperServiceClient.StockTakeSchedule { StockTakeScheduleID = 12, ProductIDs = { 1, 2, 3 } });
            string lPath = WriteSheet(Row(8, 0, "Product", 3, "Count", 4, "Small product", 6, "Small count"),
                Row(8, 0, "Vodka", 3, "2.5"), Row(8, 0, "Lager", 3, "3.7"), Row(8, 0, "Wine", 3, "2", 4, "Wine glass", 6, "3"),
                Row(8, 0, "Gin", 2, "shelf"), Row(8, 0, "Rum", 3, "1"), Row(8, 3, "4"));
            string lErrors;

            mExcel.ImportStockTake(lPath, 12, 5, out lErrors);

            // Each error is prefixed with a newline. Gin's value sits in column 2 rather than 3,
            // so its count is empty, and Rum is not a product. The last row has no product name
            // and is skipped without an error.
            Assert.Equal("\nGin (Value is empty)\nRum (Could not find product)", lErrors);
            // Counts are stored in units: bulk Vodka gives 2.5 × 1000 = 2500, and Lager with no
            // measurement type stores 3.7 as 3. Wine gives 2 × 750 plus 3 glasses × 150 = 1950.
            Assert.Equal(new[] { "1:2500", "2:3", "3:1950" }, mServer.StockTakeRecordings.Select(r => r.ProductID + ":" + r.Quantity.ToString("0.##")));
            Assert.All(mServer.StockTakeRecordings, r => Assert.Equal(new[] { 12, 5, 7 }, new[] { r.StockTakeScheduleID, r.StorageAreaID, r.UserID }));
            // Importing also completes the schedule and records one activity.
            Assert.True(mServer.StockTakeSchedules[0].IsCompleted);
            Assert.Equal("User completed stock take #12", mServer.Activities.Single().Text);
        }

        [Fact]
        public void CompaniesAreSavedAsCorporateAccountsAndTheCacheReloaded()
        {
            mServer.Countries.AddRange(new[] { new SdlCountry { ID = 1, Name = "South Africa" }, new SdlCountry { ID = 2, Name = "Namibia" } });
            // Starting from an empty cache list lets the count of 2 show that the import reloaded
            // the accounts.
            SdlCache.Accounts = new List<SdlAccount>();
            string lPath = WriteSheet(Row(17, 0, "Company Name", 1, "Country", 3, "VAT Number"),
                Row(17, 0, "Acme Ltd", 1, "South Africa", 2, "ACC1", 3, "4123", 6, "info@acme.test", 7, "South Africa", 9, "Cape Town", 10, "1 Dock Rd", 12, "Namibia", 14, "Windhoek", 16, "9000"),
                Row(17, 2, "no name"), Row(17, 0, "Beta Trading", 4, "021 555"));

            List<string> lMessages = Answering(() => mExcel.ImportCompanies(lPath));

            // The row with only column 2 filled has no name and is skipped, giving 2 of 3.
            Assert.Equal(new[] { "Semper: Saved 2 of 3 rows" }, lMessages);
            SdlAccount lAcme = mServer.Accounts.Single(a => a.name == "Acme Ltd");
            // Accounts are saved as type 3. The country names in columns 1, 7 and 12 become IDs 1,
            // 1 and 2, and a VAT number in column 3 sets Taxed.
            Assert.Equal(new object[] { 3, 1, "ACC1", true, 1, "Cape Town", 2, "Windhoek", "9000" },
                new object[] { lAcme.accountTypeID, lAcme.countryID, lAcme.AccountNumber, lAcme.Taxed, lAcme.AddressPostalCntryID, lAcme.AddressPostalCity, lAcme.AddressWorkCntryID, lAcme.AddressWorkCity, lAcme.AddressWorkCode });
            SdlAccount lBeta = mServer.Accounts.Single(a => a.name == "Beta Trading");
            // Without a VAT number the account is not taxed, and column 4 becomes its phone
            // number.
            Assert.Equal(new object[] { 3, false, "021 555" }, new object[] { lBeta.accountTypeID, lBeta.Taxed, lBeta.telNo });
            Assert.Equal(2, SdlCache.Accounts.Count);
        }

        [Fact]
        public void NewProductsAreSavedAndPricedUnderTheDefaultRateName()
        {
            mServer.ActiveVenue.DefaultRateNameID = 2;
            mServer.RateNames.Add(new SdhRateName { RateNameID = 2 });
            mServer.Products.Add(new SdhProduct { ProductID = 1, Name = "Cola" });
            mServer.ProductVolumes.AddRange(new[] { new ProductVolume { VolumeID = 1, Name = "Unspecified", AmountInML = 1000 }, new ProductVolume { VolumeID = 2, Name = "Bottle", AmountInML = 750 } });
            // Column 6 marks a product for sale and column 4 holds its price, and Gin has neither.
            // The third row repeats the Drinks category and the Cola product with different case
            // and a trailing space.
            string lPath = WriteSheet(Row(15, 0, "Category", 1, "Sub Category", 2, "Product Name", 4, "Price", 6, "Sale"),
                Row(15, 0, "Drinks", 1, "Beer", 2, "Lager", 4, "25.50", 5, "10", 6, "Y", 7, "Y", 9, "Y", 14, "600100"),
                Row(15, 0, "Drinks", 1, "Spirits", 2, "Gin", 3, "Gin 750ml", 5, "80", 7, "Y", 9, "Y", 11, "Y", 12, "v"),
                Row(15, 0, "drinks ", 1, "Beer", 2, "cola ", 4, "5", 6, "Y"));

            Assert.Empty(Answering(() => mExcel.ImportProducts(lPath)));

            Assert.Equal(new[] { "Lager", "Gin" }, mExcel.AddedProducts.Select(p => p.Name));
            // The sheet's cola matches the existing Cola despite case and spacing, so it is listed
            // with the sheet's text and not saved again. Beer is not created twice either.
            Assert.Equal(new[] { "cola " }, mExcel.ExistingProducts.Select(p => p.Name));
            int lDrinks = mServer.ProductTypes.Single(t => t.Name == "Drinks").ProductTypeID;
            Assert.Equal(new[] { "Beer", "Spirits" }, mServer.SubCategories.Where(s => s.ProductTypeID == lDrinks).Select(s => s.Name));
            SdhProduct lLager = mServer.Products.Single(p => p.Name == "Lager");
            Assert.Equal(new object[] { lDrinks, false, 25.50m, true, 10m, true, "600100" },
                new object[] { lLager.ProductTypeID, lLager.NeverSold, lLager.Price, lLager.CanBePurchased, lLager.CostPrice, lLager.IsStockItem, lLager.BarCode });
            // Only Lager has a price, so only Lager joins the default rate name, with one rate per
            // month: 12 at 25.50.
            Assert.Equal(new[] { lLager.ProductID }, mServer.RateNames.Single().ProductIDs);
            Assert.Equal(12, mServer.MonthRates.Count(m => m.ProductID == lLager.ProductID && m.RateNameID == 2 && m.Unit == 25.50m));
            SdhProduct lGin = mServer.Products.Single(p => p.Name == "Gin");
            // Column 11 marks Gin as bulk and column 12 sets measurement type 1. Its volume falls
            // back to the Unspecified volume of 1000 ml.
            Assert.Equal(new object[] { "Gin 750ml", true, true, false, 1, 1, 1000 },
                new object[] { lGin.Description, lGin.IsBulkProduct, lGin.NeverSold, lGin.NeverIssued, lGin.MeasurementTypeID, lGin.MeasurementID, lGin.SalesQuantity });
            Assert.DoesNotContain(mServer.MonthRates, m => m.ProductID == lGin.ProductID);
        }

        [Fact]
        public void WithoutTheDefaultRateNameANewProductIsPricedUnderTheFirstRateName()
        {
            // Only rate name 1 exists and no DefaultRateNameID is set here, so pricing falls back
            // to it.
            mServer.RateNames.Add(new SdhRateName { RateNameID = 1 });
            string lPath = WriteSheet(Row(15, 0, "Category", 2, "Product Name", 4, "Price", 6, "Sale"), Row(15, 0, "Drinks", 2, "Lager", 4, "25.50", 6, "Y"));

            mExcel.ImportProducts(lPath);

            int lLager = mServer.Products.Single(p => p.Name == "Lager").ProductID;
            Assert.Equal(new[] { lLager }, mServer.RateNames.Single().ProductIDs);
            Assert.Equal(Enumerable.Repeat(1, 12), mServer.MonthRates.Where(m => m.ProductID == lLager).Select(m => m.RateNameID));
        }

        [Fact]
        public void RevenueProjectionsAreInsertedAndTheSequenceMovedOn()
        {
            TestDatabase.Clear("SdlRevenue");
            // New revenue rows take their IDs from the SdlRevenue sequence, starting at 40.
            TestDatabase.Execute("DELETE FROM SsSequences WHERE TableName='SdlRevenue'", "INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdlRevenue',40)");
            string[] lHeader = Enumerable.Range(0, 25).Select(i => "Col" + i).ToArray();
            string[] lMarch = Enumerable.Range(0, 25).Select(i => i == 0 ? "01/03/2024" : (i * 10).ToString()).ToArray();
            string[] lApril = Enumerable.Range(0, 25).Select(i => i == 0 ? "01/04/2024" : "1.5").ToArray();

            List<string> lMessages = Answering(() => mExcel.ImportRevenueProjections(WriteSheet(lHeader, lMarch, lApril)));

            Assert.Equal(new[] { "Semper: Revenue projections successfully imported into Semper !" }, lMessages);
            // Column 0 is the month, columns 1 to 12 are confirmed amounts 1 to 12, and columns 13
            // to 24 are the provisional ones. March's i × 10 values therefore give 10, 120, 130
            // and 240, and the header row is skipped.
            Assert.Equal("40|2024-03-01|10.00|120.00|130.00|240.00", TestDatabase.Scalar("SELECT CONCAT_WS('|',RevenueID,DATE(RevenueDate),ConfirmedAmount1,ConfirmedAmount12,ProvisionalAmount1,ProvisionalAmount12) FROM SdlRevenue WHERE RevenueID=40"));
            Assert.Equal("41|2024-04-01|1.50", TestDatabase.Scalar("SELECT CONCAT_WS('|',RevenueID,DATE(RevenueDate),ProvisionalAmount12) FROM SdlRevenue WHERE RevenueID=41"));
            // Two rows used IDs 40 and 41, so the sequence moves on to 42.
            Assert.Equal(42, TestDatabase.Scalar("SELECT NextValue FROM SsSequences WHERE TableName='SdlRevenue'"));

            // A month cell that is not a date makes the import throw a general Exception with this
            // message.
            Exception lError = Assert.Throws<Exception>(() => mExcel.ImportRevenueProjections(WriteSheet(lHeader, Row(25, 0, "March", 1, "10"))));
            Assert.Equal("Could not import the Revenue projections...", lError.Message);
        }
    }
}
