/*
 * Checks the undesirables search against a register held in GarletorCache.PMS2WEB. The constructor
 * fills that register with two contacts and two bilker rows, each joined to its contact through
 * Row_ContactID. The search turns each matching bilker into a result row tagged with its contact
 * ID. The detail load merges that contact with its bilker row. A country table seeded here lets a
 * nationality code be matched to a country name.
 */
using System;
using System.Drawing;
using BelraBex;
using SPMS2CRS;
using Suite.Tests;
using Xunit;

namespace BelraBex.Tests
{
    public class UndesirablesTests
    {
        public UndesirablesTests()
        {
            TestDatabase.Clear("SdlCountries");
            TestDatabase.Execute("INSERT INTO SdlCountries (CountryID,Name,Code) VALUES (1,'South Africa','ZA'),(2,'Namibia','NA')");
            // Nulling the country cache makes the next lookup read the two rows just inserted
            // instead of a list cached by an earlier test.
            SdlCache.Countries = null;
            PMS2WEBClient vRegister = new PMS2WEBClient();
            vRegister.Contacts.Add(new GarletorContact { ContactID = 77, FirstName = "John", LastName = "Smith", Nationality = "South Africa", IdentityNumber = "8001015009087", PassPortNumber = "P123" });
            vRegister.Contacts.Add(new GarletorContact { ContactID = 78, FirstName = "Anna", LastName = "Smithers", Nationality = "Namibia" });
            vRegister.Bilkers.Add(new GarletorBilkers { BilkerID = 5, Row_ContactID = 77, FirstName = "John", LastName = "Smith", Alias1 = "Johnny", Category = "Fraud", Offence = "Left without paying", VenueName = "Harbour Hotel", CaseNumber = "CN-1", DateCreated = new DateTime(2026, 3, 4), Photo1 = new Bitmap(2, 2) });
            vRegister.Bilkers.Add(new GarletorBilkers { BilkerID = 6, Row_ContactID = 78, FirstName = "Anna", LastName = "Smithers", Category = "Theft", Offence = "Took towels", DateCreated = new DateTime(2026, 3, 5) });
            GarletorCache.PMS2WEB = vRegister;
        }

        [Fact]
        public void TheRegisterIsSearchedByTheGivenFieldsWithTheNationalityNormalised()
        {
            // The lower-case surname matches both seeded surnames, so the match ignores case and
            // accepts part of a name. The ZA code then narrows the result to the contact whose
            // nationality is the name on the ZA country row.
            var vRows = SearchUndesirables.SearchUndesirablesTable(new SearchUndesirables.UndersirablesModel { Lastname = "smith", NationalityName = "ZA" });

            var vRow = Assert.Single(vRows);
            Assert.True(vRow.Response.Success);
            Assert.Equal("John", vRow.Name);
            Assert.Equal("Smith", vRow.Surname);
            Assert.Equal("Johnny", vRow.Alias1);
            Assert.Equal("Harbour Hotel", vRow.VenueReporting);
            Assert.Equal(new DateTime(2026, 3, 4).ToShortDateString(), vRow.DateReported);
            Assert.Equal(77, vRow.Tag);

            // Without a nationality both bilkers match. A surname with no match gives an empty
            // list, not an error row.
            Assert.Equal(2, SearchUndesirables.SearchUndesirablesTable(new SearchUndesirables.UndersirablesModel { Lastname = "smith" }).Count);
            Assert.Empty(SearchUndesirables.SearchUndesirablesTable(new SearchUndesirables.UndersirablesModel { Lastname = "Jones" }));
        }

        [Fact]
        public void TheDetailsOfAnUndesirableComeWithTheContactAndPhotos()
        {
            // 77 is a contact ID, the same value the search put in Tag.
            var vInfo = SearchUndesirables.UndesirableMoreInfoLoad(77);

            Assert.Equal("John", vInfo.FirstName);
            Assert.Equal("South Africa", vInfo.Nationality);
            Assert.Equal("8001015009087", vInfo.IDNumber);
            Assert.Equal(5, vInfo.BilkerID);
            Assert.Equal("CN-1", vInfo.CaseNumber);
            // The bitmap comes back as a BMP data URI flagged as changed. A missing second photo
            // stays null, while a missing passport number comes back as an empty string.
            Assert.StartsWith("data:image/bmp;base64,", vInfo.Photo1FrontEnd);
            Assert.True(vInfo.Photo1FrontEndChanged);
            Assert.Null(vInfo.Photo2FrontEnd);
            Assert.Equal("", SearchUndesirables.UndesirableMoreInfoLoad(78).PassPortNumber);
        }

        [Fact]
        public void AFailingServiceGivesTheErrorRow()
        {
            // With a null register the search returns one row with Success false instead of
            // throwing, whereas the detail load throws.
            GarletorCache.PMS2WEB = null;

            var vRow = Assert.Single(SearchUndesirables.SearchUndesirablesTable(new SearchUndesirables.UndersirablesModel { Lastname = "smith" }));
            Assert.False(vRow.Response.Success);
            Assert.StartsWith("Error communicating to server", vRow.Response.ErrorMsg);
            Assert.Throws<Exception>(() => SearchUndesirables.UndesirableMoreInfoLoad(77));
        }
    }
}
