using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using BelraBex;
using BelraBex.SdlAttachment;
using Suite.Tests;

namespace TorteBex.Tests
{
    /// <summary>
    /// Each test starts from venue 1 (default rate name 1) with South Africa (1) and Namibia (2),
    /// the titles Mr (1) and Ms (2), emptied tables, fresh caches and day-first dates.
    /// </summary>
    public abstract class TorteDatabase
    {
        protected TorteDatabase()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            TestDatabase.Clear("SdlVenues", "SdlCountries", "SdlProducts", "SdlProductTypes", "SdlTaxes", "SxProductTypeTax", "SdMonthRates", "SdlRecipeProducts",
                "SdTransactions", "SxPOSRateRules", "SdReservations", "SxReservationContacts", "SdlRateNames", "SdlPaymentTypes", "SdlReferals",
                "SdlMarketCategories", "SdlReservationTextThrees", "SsSequences", "suite_contacts.SdContacts", "suite_contacts.SdAccounts",
                "suite_contacts.SdlTitles", "suite_contacts.GarletorContactTypes", "suite_contacts.SdlProfileInstances", "suite_contacts.SxContactProfileInstance",
                "SdCustomRates", "SdlSubCategories", "SdlProductVolumes", "SdlProductWeights", "SxRateNameProducts", "SdlLevies", "SdlGLCodes", "SdlExpenseTypes");
            TestDatabase.Execute(
                "INSERT INTO SdlVenues (VenueID,Name,DefaultRateNameID) VALUES (1,'Harbour Lodge',1)",
                "INSERT INTO SdlCountries (CountryID,Name,Code) VALUES (1,'South Africa','ZA'),(2,'Namibia','NA')",
                "INSERT INTO suite_contacts.SdlTitles (TitleID,Name) VALUES (1,'Mr'),(2,'Ms')");
            SdlCache.ActiveVenue = null;
            SdlCache.Countries = null;
            SdlCache.Products = null;
            SdlCache.LuLookupTitles = null;
            SdlCache.MarketCategories = null;
            SdlCache.ReservationText3s = null;
            SdlCache.Referals = null;
            SdlCache.PaymentTypes = null;
            SdlCache.ProductTypes = null;
            SdlCache.SubCategories = null;
            SdlCache.ProductVolumes = null;
            SdlCache.ProductWeights = null;
            SdlCache.RateNames = null;
        }

        /// <summary>The columns of the rows of pFrom (with its WHERE and ORDER BY), '|' between columns and ' / ' between rows.</summary>
        protected static string Db(string pColumns, string pFrom)
        {
            return Convert.ToString(TestDatabase.Scalar("SELECT GROUP_CONCAT(R SEPARATOR ' / ') FROM (SELECT CONCAT_WS('|'," + pColumns + ") AS R FROM " + pFrom + ") T"));
        }

        /// <summary>A posted xlsx whose first sheet holds these rows (Sheets.Xlsx).</summary>
        protected static PostedFile Sheet(string pFileName, params string[][] pRows)
        {
            return new PostedFile { FileName = pFileName, Data = Sheets.Xlsx(pRows) };
        }

        /// <summary>The report's rows, each as its cells' texts joined by '|' with trailing blanks left off.</summary>
        protected static string[] Rows(Report pReport)
        {
            return pReport.Sections[0].Rows.Select(r => string.Join("|", r.Cells.Select(c => c.Text.Trim())).TrimEnd('|')).ToArray();
        }
    }
}
