/*
 * Tests the contacts report built by Contacts.GetContactsReport: which contacts it lists, how
 * duplicate people are merged, and how the arrival period, type, profile, nationality, province
 * and blacklist filters narrow it. The constructor seeds seven contacts, two contact types and
 * three reservations. Results are compared by their first column, the contact ID. The last test
 * runs two reports on one Contacts object, so a filter must not carry over between calls.
 */
using System;
using System.Linq;
using Suite.Tests;
using TorteBex.Contact_And_Accounts;
using Xunit;

namespace TorteBex.Tests
{
    public class ContactsReportTests : TorteDatabase
    {
        /// <summary>
        /// John Smith appears twice (2 and 3), and only 3 has an account, a birthdate, a red flag
        /// and reservations. Reservation 101 is a no-show, and 102 arrives on 1 April for Zoe.
        /// </summary>
        public ContactsReportTests()
        {
            TestDatabase.Execute(
                "INSERT INTO suite_contacts.SdAccounts (AccountID,Name) VALUES (10,'Acme')",
                "INSERT INTO suite_contacts.GarletorContactTypes (ContactTypeID,Name) VALUES (1,'Customer'),(5,'Company')",
                "INSERT INTO suite_contacts.SdContacts (ContactID,TitleID,Firstname,Lastname,EmailAddress,TelNumberCell,CountryID,AddressHomeCntryID,AddressHomeProv,AddressHomeCity,ContactTypeID,AccountID,DateCreated,Birthdate,IDNo,PassportNo,GuestConsent,Comment,RedFlag) VALUES " +
                "(1,1,'Sys','Admin','','',1,1,'','',1,NULL,'2026-01-01',NULL,'','',0,'',0)," +
                "(2,1,'John','Smith','j@x.com','0821',1,1,'Gauteng','Pretoria',1,NULL,'2026-01-01',NULL,'','',1,'',0)," +
                "(3,1,'John','Smith','j@x.com','0821',1,1,'Gauteng','Johannesburg',1,10,'2026-02-01','1980-05-04','800504','P1',1,'Sea view',1)," +
                "(4,2,'Anna','Jones','a@x.com','',2,2,'Khomas','Windhoek',5,NULL,'2026-01-01',NULL,'','',0,'',0)," +
                "(5,9,'Pete','Brown','','',1,1,'','',1,NULL,'2026-01-01',NULL,'','',0,'',0)," +
                "(6,1,'Old','Out of Service','','',1,1,'','',1,NULL,'2026-01-01',NULL,'','',0,'',0)," +
                "(7,2,'Zoe','Adams','z@x.com','',1,1,'Western Cape','Cape Town',1,NULL,'2026-01-01',NULL,'','',0,'',0)",
                "INSERT INTO SdReservations (ReservationID,IsActive,NoShow,VenueID,DateArrival,DateDepart) VALUES " +
                "(100,1,0,1,'2026-03-14 15:00','2026-03-16'),(101,1,1,1,'2026-03-14','2026-03-15'),(102,1,0,1,'2026-04-01','2026-04-02')",
                "INSERT INTO SxReservationContacts (ReservationID,ContactID) VALUES (100,3),(101,3),(102,7)");
        }

        /// <summary>
        /// -1 leaves country, nationality, province and city unfiltered.
        /// </summary>
        private static Contacts.ContactReportModel noFilter()
        {
            return new Contacts.ContactReportModel { CountryID = -1, NationalityID = -1, ProvinceID = -1, CityID = -1 };
        }

        [Fact]
        public void ContactsOfTheTickedTypesAreListedOncePerPersonWithTheirVisits()
        {
            Contacts.ContactReportModel vParams = noFilter();
            // Only customers (type 1) are ticked, which leaves out Anna, a company (type 5).
            vParams.CustomerCheckBox = true;

            Report vReport = new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams);

            Assert.Equal("Contacts", vReport.Name);
            // The report has 23 columns, and the last, index 22, is Guest Consent.
            Assert.Equal(23, vReport.Sections[0].Columns.Count);
            Assert.Equal("Guest Consent", vReport.Sections[0].Columns[22].Header);
            // John Smith's two records are one row (the highest of each value); Anna is a company, Pete has no
            // title row, contact 1 and 'Out of Service' are never listed; the no-show is no visit.
            Assert.Equal(new[] {
                "3|Mr|John|Smith||04/05/1980|j@x.com||||0821|Sea view|Acme|Customer|South Africa|South Africa|Gauteng|Pretoria|1|01/02/2026|800504|P1|Yes",
                "7|Ms|Zoe|Adams|||z@x.com|||||||Customer|South Africa|South Africa|Western Cape|Cape Town|1|01/01/2026|||No" }, Rows(vReport));
        }

        [Fact]
        public void TheArrivalPeriodProfileNationalityProvinceAndBlacklistFiltersNarrowTheList()
        {
            // Contact 3 has Tennis (class 7) and contact 7 has Wine (class 8). No one has Golf.
            TestDatabase.Execute(
                "INSERT INTO suite_contacts.SdlProfileInstances (ProfileInstanceID,ProfileClassID,Name) VALUES (70,7,'Golf'),(71,7,'Tennis'),(80,8,'Wine')",
                "INSERT INTO suite_contacts.SxContactProfileInstance (ContactID,ProfileInstanceID) VALUES (3,71),(7,80)");
            Contacts.ContactReportModel vParams = noFilter();
            vParams.ArrivalRadioButton = true;

            // The period runs to 1 April 09:00, so Zoe's arrival at midnight that day is inside
            // it.
            Assert.Equal(new[] { "3", "7" }, Rows(new Contacts().GetContactsReport(new DateTime(2026, 3, 14), new DateTime(2026, 4, 1, 9, 0, 0), vParams)).Select(r => r.Split('|')[0]));
            // A single day still catches John's 15:00 arrival, because the end is moved to the
            // last second of the day.
            Report vReport = new Contacts().GetContactsReport(new DateTime(2026, 3, 14), new DateTime(2026, 3, 14), vParams);
            Assert.Equal(new[] { "3" }, Rows(vReport).Select(r => r.Split('|')[0]));
            Assert.Equal(new DateTime(2026, 3, 14, 23, 59, 59), vReport.EndDate);

            vParams = noFilter();
            // Class 7 with instance -1 matches any instance of that class, here contact 3's
            // Tennis.
            vParams.ClassID = 7;
            vParams.InstanceID = -1;
            Assert.Equal(new[] { "3" }, Rows(new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams)).Select(r => r.Split('|')[0]));
            // No instance belongs to class 9, so the report is empty.
            vParams.ClassID = 9;
            Assert.Empty(Rows(new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams)));
            vParams.ClassID = 0;
            // With no type ticked, all types are listed, so Anna, the only one of nationality 2,
            // comes back.
            vParams.NationalityID = 2;
            Assert.Equal(new[] { "4" }, Rows(new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams)).Select(r => r.Split('|')[0]));
            vParams.NationalityID = -1;
            vParams.ProvinceID = 0;
            // With ProvinceID 0 the name is used as a LIKE pattern; '%Cape' matches only Western
            // Cape.
            vParams.ProvinceName = "%Cape";
            Assert.Equal(new[] { "7" }, Rows(new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams)).Select(r => r.Split('|')[0]));
            vParams.ProvinceID = -1;
            // The blacklist box keeps only red-flagged contacts, here contact 3.
            vParams.checkBoxBL = true;
            Assert.Equal(new[] { "3" }, Rows(new Contacts().GetContactsReport(DateTime.Today, DateTime.Today, vParams)).Select(r => r.Split('|')[0]));
        }

        [Fact]
        public void AReportWithoutDatesAfterADatedOneOnTheSameInstanceListsEveryContact()
        {
            Contacts vContacts = new Contacts();
            Contacts.ContactReportModel vParams = noFilter();
            vParams.ArrivalRadioButton = true;
            // The first call filters on arrivals on 14 March.
            vContacts.GetContactsReport(new DateTime(2026, 3, 14), new DateTime(2026, 3, 14), vParams);

            // All three listable contacts return, so no arrival filter lingers from the earlier
            // call.
            Assert.Equal(new[] { "4", "3", "7" }, Rows(vContacts.GetContactsReport(DateTime.Today, DateTime.Today, noFilter())).Select(r => r.Split('|')[0]));
        }
    }
}
