/*
 * Checks ReservationExport, which turns the reservations of a period into one wide row per
 * booking. Each row carries guest, stay, account, rate, payment and extra-guest cells. The
 * constructor seeds lookup tables, five contacts, four reservations and one payment. The
 * reservations differ in status, dates and IsActive, and each has its linked guests. Each test
 * builds the report for one day and one date mode, then compares the rows read as cells split on
 * |.
 */
using System;
using System.Linq;
using BelraBex.Structs;
using Suite.Tests;
using TorteBex.Reservations;
using Xunit;

namespace TorteBex.Tests
{
    public class ReservationExportTests : TorteDatabase
    {
        public ReservationExportTests()
        {
            // Reservation 100 is the full case, with an account, booker, payer, agent, referral,
            // extra guest and a payment. 101 shares its dates but has status 5. 102 spans 5 to 15
            // March, and 103 is inactive.
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name) VALUES (30,'Room 1'),(31,'Room 2')",
                "INSERT INTO SdlRateNames (RateNameID,Name) VALUES (1,'Rack')",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID,Description) VALUES (1,'Cash')",
                "INSERT INTO SdlReferals (ReferalID,Name) VALUES (1,'Website')",
                "INSERT INTO SdlMarketCategories (MarketCategoryID,Name) VALUES (1,'Leisure')",
                "INSERT INTO SdlReservationTextThrees (ReservationText3ID,Name) VALUES (1,'VIP')",
                "INSERT INTO suite_contacts.SdAccounts (AccountID,Name) VALUES (10,'Acme Travel'),(11,'Agent Co')",
                "INSERT INTO suite_contacts.SdContacts (ContactID,TitleID,Firstname,Lastname,TelNumberCell,TelNumberHome,EmailAddress,CountryID,Comment," +
                "AddressPostalCntry,AddressPostalProv,AddressPostalCity,AddressPostalAddress,AddressPostalCode,AddressHomeCntry,AddressHomeCity) VALUES " +
                "(2,1,'John','Smith','0821234567','011 555','j@x.com',1,'Sea view','South Africa','Gauteng','Pretoria','1 Main Rd','2196','South Africa','Pretoria')," +
                "(3,1,'Bob','Booker','','','',1,'','','','','','','','')," +
                "(4,2,'Pam','Payer','','','',1,'','','','','','','','')," +
                "(5,2,'Anna','Smith','0827654321','','a@x.com',2,'Vegan','','','','','','','')," +
                "(6,1,'Carl','Long','','','',1,'','','','','','','','')",
                "INSERT INTO SdReservations (ReservationID,IsActive,ContactID,ProductID,ReservationStatusID,DateArrival,DateDepart,DateCreated,Remarks,Adults,Child1," +
                "OtherAccID,BookedByContactID,RateNameID,AccommodationTotal,AgentID,PaymentContactID,ReferalID,MarketCatID,UserText1,ReservationText3ID,UserText3) VALUES " +
                "(100,1,2,30,2,'2026-03-10','2026-03-12','2026-02-01 09:30','Late arrival',2,1,10,3,1,1500,11,4,1,1,'UT1',1,'UT3')," +
                "(101,1,2,30,5,'2026-03-10','2026-03-12','2026-02-01','',1,0,NULL,NULL,NULL,0,NULL,NULL,NULL,NULL,'',NULL,'')," +
                "(102,1,6,31,1,'2026-03-05','2026-03-15','2026-03-01 17:00','',1,0,NULL,NULL,NULL,0,NULL,NULL,NULL,NULL,'',NULL,'')," +
                "(103,0,6,31,1,'2026-03-10','2026-03-11','2026-02-01','',1,0,NULL,NULL,NULL,0,NULL,NULL,NULL,NULL,'',NULL,'')",
                "INSERT INTO SxReservationContacts (ReservationID,ContactID) VALUES (100,2),(100,5),(102,6)",
                "INSERT INTO SdTransactions (TransactionID,ReservationID,PaymentTypeID,Amount,DateCreated) VALUES (1,100,1,150,'2026-03-09 10:00')");
        }

        [Fact]
        public void EachReservationOfThePeriodIsOneRowOfTheImportLayoutWithItsGuestsAndPayments()
        {
            // Only 100 comes out for arrivals on 10 March. 101 arrives that day too but has status
            // 5, and 103 is inactive.
            Report vReport = new ReservationExport().ReservationExportReport(new DateTime(2026, 3, 10), new DateTime(2026, 3, 10), new ReservationByStruct { Arrival = true });

            Assert.Equal(83, vReport.Sections[0].Columns.Count);
            Assert.Equal(new[] { "Title", "First Name", "Last Name" }, vReport.Sections[0].Columns.Take(3).Select(c => c.Header));
            // The main guest's cells come first, then the stay, account, booker, rate, total,
            // agent, payer and the cash payment with its time and amount. The second linked guest,
            // Anna, closes the row. John, also linked to the booking, is not repeated. TitleIDs 1
            // and 2 come out as Mr and Ms, and CountryIDs 1 and 2 as South Africa and Namibia.
            Assert.Equal("Mr|John|Smith|0821234567|011 555||j@x.com|South Africa|Sea view|Late arrival|South Africa|Gauteng|Pretoria|1 Main Rd|2196|South Africa||Pretoria||" +
                "|10/03/2026|12/03/2026|Room 1|2|1|0|0|Acme Travel|Bob|Booker|Rack|1500|Agent Co|Pam|Payer|Cash|09/03/2026 10:00:00|150||||Website|2|Leisure|UT1|VIP|UT3" +
                "|Ms|Anna|Smith|0827654321|||a@x.com|Namibia|Vegan", Assert.Single(Rows(vReport)));
            // The end date passed in is kept on the report.
            Assert.Equal(new DateTime(2026, 3, 10), vReport.EndDate);
        }

        [Fact]
        public void AGuestWithoutATitleAndARoomTheProductCacheLacksLeaveTheirCellsEmpty()
        {
            // A null TitleID and a TitleID of 9 both end up as empty title cells, as the
            // assertions below show.
            TestDatabase.Execute("UPDATE suite_contacts.SdContacts SET TitleID=NULL WHERE ContactID=2", "UPDATE suite_contacts.SdContacts SET TitleID=9 WHERE ContactID=5");
            // Loading the cache before Room 3 is inserted leaves it out, so the room cell after
            // the departure date comes out empty.
            Assert.NotEmpty(BelraBex.SdlCache.Products);
            TestDatabase.Execute("INSERT INTO SdlProducts (ProductID,Name) VALUES (32,'Room 3')", "UPDATE SdReservations SET ProductID=32 WHERE ReservationID=100");

            string vRow = Assert.Single(Rows(new ReservationExport().ReservationExportReport(new DateTime(2026, 3, 10), new DateTime(2026, 3, 10), new ReservationByStruct { Arrival = true })));

            Assert.StartsWith("|John|Smith|", vRow);
            Assert.Contains("|12/03/2026||2|1|", vRow);
            Assert.EndsWith("|UT3||Anna|Smith|0827654321|||a@x.com|Namibia|Vegan", vRow);
        }

        [Fact]
        public void TheDateModeChoosesArrivalsStayOversDeparturesOrCaptures()
        {
            // Cell 1 is the first name, since cell 0 holds the title.
            Func<ReservationByStruct, string[]> vGuests = m => Rows(new ReservationExport().ReservationExportReport(new DateTime(2026, 3, 11), new DateTime(2026, 3, 11), m)).Select(r => r.Split('|')[1]).ToArray();

            // No active reservation arrives on 11 March.
            Assert.Empty(vGuests(new ReservationByStruct { Arrival = true }));
            // John (10 to 12 March) and Carl (5 to 15 March) are in house on the 11th. 101 again
            // drops out by its status.
            Assert.Equal(new[] { "John", "Carl" }, vGuests(new ReservationByStruct { ArrivalAndStayOver = true, Departure = true }));
            // Only 103 departs on the 11th, and it is inactive.
            Assert.Empty(vGuests(new ReservationByStruct { Departure = true }));
            // Capture matches the creation day, so a creation time of 09:30 on 1 February still
            // counts. 101 and 103 were also created that day but are left out as before.
            Assert.Equal(new[] { "John" }, Rows(new ReservationExport().ReservationExportReport(new DateTime(2026, 2, 1), new DateTime(2026, 2, 1), new ReservationByStruct { Capture = true })).Select(r => r.Split('|')[1]));
            // A struct with no flag set gives the same guests as stay-overs plus departures.
            Assert.Equal(new[] { "John", "Carl" }, vGuests(new ReservationByStruct()));
        }
    }
}
