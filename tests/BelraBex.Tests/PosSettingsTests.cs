/*
 * Tests POS settings in the BelraBex library against the test database. It checks that payout
 * reasons are listed only when active, and how a selling option is saved and reloaded into the
 * cache.
 */
using System.Globalization;
using System.Linq;
using BelraBex;
using Suite.Tests;
using Xunit;

namespace BelraBex.Tests
{
    public class PosSettingsTests
    {
        [Fact]
        public void OnlyActivePayoutReasonsAreListed()
        {
            // Only the fixture's three rows exist, one of them inactive.
            TestDatabase.Clear("GarletorPayoutReasons");
            TestDatabase.Execute("INSERT INTO GarletorPayoutReasons (PayoutID,Reason,IsActive) VALUES (1,'Float',1),(2,'Old reason',0),(3,'Supplier',1)");

            var vReasons = GarletorPayoutReasons.GetPayoutReasons();

            // Sorted by PayoutID so the result does not depend on the order rows are read. Reason
            // 2 is inactive and must be missing.
            Assert.Equal(new[] { "Float", "Supplier" }, vReasons.OrderBy(r => r.PayoutID).Select(r => r.Reason));
            Assert.All(vReasons, r => Assert.True(r.IsActive));
        }

        [Fact]
        public void ASellingOptionIsInsertedWithANewIdThenUpdatedAndTheCacheReloaded()
        {
            TestDatabase.Clear("GarletorPOSComments");
            SellingOptions vOption = new SellingOptions { Comment = "No ice", IsActive = true, Price = 2.5m, Quantity = 1, GroupID = 3 };

            // The first Save inserts the row and sets CommentID above 0. The later Save on the
            // same object updates that same row.
            Assert.True(vOption.Save());
            Assert.True(vOption.CommentID > 0);
            SellingOptions vCached = GarletorCache.SellingOptions.Single();
            Assert.Equal("No ice", vCached.Comment);
            Assert.Equal(2.5m, vCached.Price);
            // No ProductID was set, and the saved option is expected to come back with -1.
            Assert.Equal(-1, vCached.ProductID);

            vOption.Comment = "Extra ice";
            vOption.Price = 3m;
            vOption.IsActive = false;
            Assert.True(vOption.Save());

            // After the update, one cached entry is expected under the same CommentID with the new
            // values, so the row was updated in place and not added again.
            vCached = SdlCache.SellingOptions.Single();
            Assert.Equal(vOption.CommentID, vCached.CommentID);
            Assert.Equal("Extra ice", vCached.Comment);
            Assert.Equal(3m, vCached.Price);
            Assert.False(vCached.IsActive);
        }

        [Fact]
        public void ASellingOptionKeepsItsFractionsUnderACultureWithADecimalComma()
        {
            TestDatabase.Clear("GarletorPOSComments");
            CultureInfo vCulture = CultureInfo.CurrentCulture;
            // de-DE writes 3.25 as "3,25". The test checks that both the insert and the update
            // keep 3.25 and 2 exactly under that culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                SellingOptions vOption = new SellingOptions { Comment = "Half tot", IsActive = true, Price = 2.5m, Quantity = 2, GroupID = 3 };
                Assert.True(vOption.Save());
                vOption.Price = 3.25m;
                Assert.True(vOption.Save());
            }
            finally
            {
                // The previous culture is restored even if an assertion fails, so later tests run
                // under their usual culture.
                CultureInfo.CurrentCulture = vCulture;
            }

            SellingOptions vCached = SdlCache.SellingOptions.Single();
            Assert.Equal(3.25m, vCached.Price);
            Assert.Equal(2m, vCached.Quantity);
        }
    }
}
