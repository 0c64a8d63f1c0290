/*
 * Tests importing guest spreadsheets: each row becomes a contact with a reservation, booker and
 * agent accounts, companions and payments, and amounts read alike whatever the culture. The last
 * test exports a reservation report, turns it into a workbook through asWorkbook, clears the
 * tables, imports it and expects the same report back. The constructor seeds the venue defaults,
 * sequences and lookup rows that the imports resolve names against.
 */
using System;
using System.Linq;
using BelraBex.Enums;
using BelraBex.SdlAttachment;
using BelraBex.Structs;
using ClosedXML.Excel;
using System.IO;
using Suite.Tests;
using TorteBex.Database_Imports;
using TorteBex.Reservations;
using Xunit;
using static Suite.Tests.Sheets;

namespace TorteBex.Tests
{
    public class ContactImportTests : TorteDatabase
    {
        /// <summary>
        /// The venue supplies title 1 for rows without one and user 9 for contacts and payments the
        /// import creates for accounts. New contacts, accounts and reservations start at 1000, new
        /// titles and payment types at 100.
        /// </summary>
        public ContactImportTests()
        {
            TestDatabase.Execute(
                "UPDATE SdlVenues SET DefaultTitleID=1,InterfaceUserID=9,DepositDateType=2",
                "INSERT INTO SsSequences (TableName,NextValue) VALUES ('SdContacts',1000),('SdAccounts',1000),('SdReservations',1000),('SdlTitles',100),('SdTransactions',1000),('SdlPaymentTypes',100)",
                "INSERT INTO SdlProducts (ProductID,Name) VALUES (30,'Room 1')",
                "INSERT INTO SdlRateNames (RateNameID,Name) VALUES (1,'Rack')",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID,Description) VALUES (1,'Cash')",
                "INSERT INTO SdlReferals (ReferalID,Name) VALUES (1,'Website')",
                "INSERT INTO SdlMarketCategories (MarketCategoryID,Name) VALUES (1,'Leisure')",
                "INSERT INTO SdlReservationTextThrees (ReservationText3ID,Name) VALUES (1,'VIP')");
        }

        [Fact]
        public void EachGuestIsSavedWithItsReservationBookerAgentCompanionsAndPayments()
        {
            // The 83-column layout packs guest, postal and home address, stay, booker, agent,
            // payments, lookups and two companions into one row. The Nolast row has no last name
            // and creates no contact.
            PostedFile vFile = Sheet("guests.xlsx",
                Row(83, 0, "Title", 1, "First Name", 2, "Last Name", 6, "Email Address"),
                Row(83, 0, "Dr", 1, "John", 2, "Smith", 3, "0821234567", 6, "j@x.com", 7, "South Africa", 8, "Sea view", 9, "Late arrival", 10, "South Africa", 11, "Gauteng",
                    12, "Pretoria", 13, "1 Main Rd", 14, "2196", 15, "Atlantis", 16, "Nowhere", 18, "2 Home St", 20, "10/03/2026", 21, "12/03/2026", 22, "Room 1", 23, "2", 24, "1",
                    27, "Acme Travel", 28, "Bob", 29, "Booker", 30, "Special", 31, "1500", 32, "Agent Co", 33, "Pam", 34, "Payer", 35, "EFT", 36, "09/03/2026", 37, "150,50",
                    38, "Cash", 39, "11/03/2026", 40, "20", 41, "Website", 42, "2", 43, "Leisure", 44, "UT1", 45, "VIP", 46, "UT3",
                    47, "Ms", 48, "Anna", 49, "Smith", 50, "0827654321", 53, "a@x.com", 54, "Namibia", 55, "Vegan", 57, "Tom", 58, "Smith"),
                Row(83, 1, "Nolast", 6, "n@x.com"));
            // Room 1 has a reservation in temporary storage over the stay, which does not hold the room.
            TestDatabase.Execute("INSERT INTO SdReservations (ReservationID,ProductID,DateArrival,DateDepart,IsTempStorage) VALUES (1,30,'2026-03-10','2026-03-12',1)");

            Assert.True(ImportDatabaseActivities.PostImportedFile(vFile, ImportedDocTypes.Contact, 7));

            // 'Dr' is not a known title, so it is added as title 100.
            Assert.Equal("100|Dr", Db("TitleID,Name", "suite_contacts.SdlTitles WHERE TitleID>2"));
            // The home block of an unknown country keeps only its street address.
            Assert.Equal("1000|100|John|Smith|0821234567|j@x.com|1|Sea view|1|South Africa|Gauteng|Pretoria|1 Main Rd|2196|-|-|2 Home St",
                Db("ContactID,TitleID,Firstname,Lastname,TelNumberCell,EmailAddress,CountryID,Comment,AddressPostalCntryID,AddressPostalCntry,AddressPostalProv,AddressPostalCity," +
                "AddressPostalAddress,AddressPostalCode,IFNULL(AddressHomeCntry,'-'),IFNULL(AddressHomeProv,'-'),AddressHomeAddress", "suite_contacts.SdContacts WHERE ContactID=1000"));
            // The booker stays with the account that booked, the payment contact goes with the agent.
            Assert.Equal("1000|John|0|7 / 1001|Bob|1000|9 / 1002|Pam|1001|9 / 1003|Anna|0|7 / 1004|Tom|0|7",
                Db("ContactID,Firstname,IFNULL(AccountID,'-'),UserID", "suite_contacts.SdContacts ORDER BY ContactID"));
            // Anna's 'Ms' resolves to title 2 and Namibia to 2. Tom has no title, so he takes the
            // venue default 1, and no country, so he gets 0.
            Assert.Equal("2|Smith|0827654321|a@x.com|2|Vegan / 1|Smith|0", Db("TitleID,Lastname,TelNumberCell,EmailAddress,CountryID,Comment", "suite_contacts.SdContacts WHERE ContactID>1002 ORDER BY ContactID"));
            // Both the booking company and the agent are saved as accounts of type 3.
            Assert.Equal("1000|Acme Travel|3 / 1001|Agent Co|3", Db("AccountID,Name,AccountTypeID", "suite_contacts.SdAccounts ORDER BY AccountID"));
            // Dates are read day first. The 'Special' rate becomes custom rate 1 on Rack. Status 2
            // comes from column 42. The temporary reservation on Room 1 does not stop this one
            // from being saved outside temporary storage.
            Assert.Equal("1000|1000|30|2026-03-10 00:00:00|2026-03-12 00:00:00|Late arrival|2|1|1000|1001|1|1|1500.00|1001|1002|1|2|1|UT1|1|UT3|1|0|2|1|7",
                Db("ReservationID,ContactID,ProductID,DateArrival,DateDepart,Remarks,Adults,Child1,OtherAccID,BookedByContactID,RateNameID,CustomRateID,AccommodationTotal," +
                "AgentID,PaymentContactID,ReferalID,ReservationStatusID,MarketCatID,UserText1,ReservationText3ID,UserText3,AgentAsked,IsTempStorage,DepositDateType,VenueID,UserID", "SdReservations WHERE ReservationID=1000"));
            // Anna and Tom are the guest's companions on the reservation.
            Assert.Equal("1000 / 1003 / 1004", Db("ContactID", "SxReservationContacts ORDER BY ReservationContactID"));
            Assert.Equal("1|750.00", Db("RateType,Adultpp", "SdCustomRates"));
            // '150,50' is read as 150.50. Both payments are prepaid, belong to the agent's account
            // 1001 and carry the interface user 9.
            Assert.Equal("1000|100|150.50|2026-03-09 00:00:00.000|2026-03-09 00:00:00|1000|1001|9|1 / 1001|1|20.00|2026-03-11 00:00:00.000|2026-03-11 00:00:00|1000|1001|9|1",
                Db("TransactionID,PaymentTypeID,Amount,DateCreated,DateEffective,ReservationID,AccountID,UserID,IsPrePaid", "SdTransactions ORDER BY TransactionID"));
            // EFT is not a known payment type, so it is added as 100.
            Assert.Equal("100|EFT", Db("PaymentTypeID,Description", "SdlPaymentTypes WHERE PaymentTypeID>1"));
        }

        [Fact]
        public void PaymentAmountsReadTheSameWhereTheCultureWritesACommaForTheDecimalMark()
        {
            // es-ES uses a comma as its decimal mark, so both comma and point amounts are tried
            // under it.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-ES");

            Assert.True(ImportDatabaseActivities.PostImportedFile(Sheet("guests.xlsx", Row(83, 2, "Last Name"),
                Row(83, 1, "Ana", 2, "Lopez", 20, "10/03/2026", 21, "12/03/2026", 22, "Room 1", 35, "Cash", 36, "09/03/2026", 37, "150,50", 38, "Cash", 39, "11/03/2026", 40, "20.5")),
                ImportedDocTypes.Contact, 7));

            // '150,50' and '20.5' both come back as the same kind of amounts: 150.50 and 20.50.
            Assert.Equal("150.50 / 20.50", Db("Amount", "SdTransactions ORDER BY TransactionID"));
        }

        [Fact]
        public void AReservationExportReadBackInGivesTheSameGuestsAndReservation()
        {
            // The doubled quotes store O'Brien, O'Neil and Owner's Rate, so apostrophes are
            // carried through the export and the import.
            TestDatabase.Execute(
                "INSERT INTO suite_contacts.SdAccounts (AccountID,Name) VALUES (10,'O''Brien Travel'),(11,'Agent Co')",
                "INSERT INTO suite_contacts.SdContacts (ContactID,TitleID,Firstname,Lastname,TelNumberCell,TelNumberHome,EmailAddress,CountryID,Comment,AccountID," +
                "AddressPostalCntryID,AddressPostalCntry,AddressPostalProv,AddressPostalCity,AddressPostalAddress,AddressPostalCode) VALUES " +
                "(2,1,'John','O''Neil','0821234567','011 555','j@x.com',1,'Sea view',NULL,1,'South Africa','Gauteng','Pretoria','1 Main Rd','2196')," +
                "(3,1,'Bob','Booker','','','',1,'',10,NULL,'','','','','')," +
                "(4,2,'Pam','Payer','','','',1,'',11,NULL,'','','','','')," +
                "(5,2,'Anna','Smith','0827654321','','a@x.com',2,'Vegan',NULL,NULL,'','','','','')",
                "INSERT INTO SdlRateNames (RateNameID,Name) VALUES (2,'Owner''s Rate')",
                "INSERT INTO SdReservations (ReservationID,IsActive,ContactID,ProductID,ReservationStatusID,DateArrival,DateDepart,Remarks,Adults,Child1," +
                "OtherAccID,BookedByContactID,RateNameID,AccommodationTotal,AgentID,PaymentContactID,ReferalID,MarketCatID,UserText1,ReservationText3ID,UserText3) VALUES " +
                "(100,1,2,30,0,'2026-03-10','2026-03-12','Late arrival',2,1,10,3,2,1500,11,4,1,1,'UT1',1,'UT3')",
                "INSERT INTO SxReservationContacts (ReservationID,ContactID) VALUES (100,2),(100,5)",
                "INSERT INTO SdTransactions (TransactionID,ReservationID,PaymentTypeID,Amount,DateCreated) VALUES (1,100,1,150,'2026-03-09 10:00')");
            // A function, so the same export can run once before and once after the re-import.
            Func<Report> vExport = () => new ReservationExport().ReservationExportReport(new DateTime(2026, 3, 10), new DateTime(2026, 3, 10), new ReservationByStruct { Arrival = true });
            Report vBefore = vExport();
            PostedFile vFile = asWorkbook(vBefore);
            // The accounts and lookups stay; only the contacts, reservation, companions and
            // payments go, so the import must rebuild them.
            TestDatabase.Clear("suite_contacts.SdContacts", "SdReservations", "SxReservationContacts", "SdTransactions");

            Assert.True(ImportDatabaseActivities.PostImportedFile(vFile, ImportedDocTypes.Contact, 7));

            // The import rebuilds what the export showed, row for row.
            Assert.Equal(Rows(vBefore), Rows(vExport()));
        }

        // The report as the spreadsheet it is exported to: its column headers, then its rows.
        private static PostedFile asWorkbook(Report pReport)
        {
            using (XLWorkbook vBook = new XLWorkbook())
            {
                // The sheet takes the report's name, and the first section is the only one
                // written.
                IXLWorksheet vSheet = vBook.Worksheets.Add(pReport.Name);
                // Headers go on row 1, in the columns ClosedXML counts from 1.
                for (int c = 0; c < pReport.Sections[0].Columns.Count; c++)
                    vSheet.Cell(1, c + 1).SetValue(pReport.Sections[0].Columns[c].Header);
                // Data starts on row 2, just below the headers.
                for (int r = 0; r < pReport.Sections[0].Rows.Count; r++)
                    for (int c = 0; c < pReport.Sections[0].Rows[r].Cells.Count; c++)
                    {
                        object vValue = pReport.Sections[0].Rows[r].Cells[c].Value;
                        // Strings go in through SetValue; any other value is assigned as it is.
                        if (vValue is string)
                            vSheet.Cell(r + 2, c + 1).SetValue((string)vValue);
                        else
                            vSheet.Cell(r + 2, c + 1).Value = vValue;
                    }
                MemoryStream vStream = new MemoryStream();
                vBook.SaveAs(vStream);
                // The .xlsx name matters because the import reads only spreadsheets.
                return new PostedFile { FileName = "export.xlsx", Data = vStream.ToArray() };
            }
        }
    }
}
