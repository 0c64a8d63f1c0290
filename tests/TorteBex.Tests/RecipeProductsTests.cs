/*
 * Checks the recipe costing report built by RecipeProducts against two seeded recipes, comparing
 * its rows as cell text split on | and, once, the Excel workbook made from it. The constructor
 * seeds the rows every test shares. Tests then change prices or add products before building the
 * report. The third test reads the product cache before adding mint, so mint is missing from it.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Suite.Tests;
using TorteBex.POS_And_Stock;
using Xunit;

namespace TorteBex.Tests
{
    public class RecipeProductsTests : TorteDatabase
    {
        /// <summary>
        /// Rum tot is a 25 ml small product of the rum, and Double rum is a second recipe with no
        /// rate row. The mojito's rate repeats 57.50 for every day of the month, so its price holds
        /// whatever day the report runs.
        /// </summary>
        public RecipeProductsTests()
        {
            // A mojito of 50 ml rum (a 750 ml bottle) and 2 limes sells at 57.50 today, with 15 % VAT on cocktails.
            TestDatabase.Execute(
                "INSERT INTO SdlProductTypes (ProductTypeID,Name) VALUES (3,'Cocktails')",
                "INSERT INTO SdlTaxes (TaxID,Name,Percentage) VALUES (1,'VAT',15)",
                "INSERT INTO SxProductTypeTax (ProductTypeID,TaxID) VALUES (3,1)",
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID,IsRecipe,IsTaxable,IsSmallProduct,MasterProductID,SalesQuantity,MeasurementTypeID,CostPrice) VALUES " +
                "(20,'Mojito',3,1,1,0,NULL,0,NULL,0),(21,'Rum',3,0,1,0,NULL,750,1,150),(22,'Lime',3,0,1,0,NULL,0,NULL,2)," +
                "(23,'Rum tot',3,0,1,1,21,25,1,5),(24,'Double rum',3,1,1,0,NULL,0,NULL,0)",
                "INSERT INTO SdlRecipeProducts (RecipeID,ProductID,Quantity,CostPrice) VALUES (20,21,50,10),(20,22,2,4),(24,23,50,10)",
                "INSERT INTO SdMonthRates (RateNameID,ProductID,MonthVal,YearVal,IsActive,Unit) VALUES (1,20," + DateTime.Now.Month + "," + DateTime.Now.Year + ",1,'" + string.Join(",", Enumerable.Repeat("57.50", 31)) + "')");
        }

        [Fact]
        public void EachRecipeIsCostedAndPricedWithItsIngredientsAndTheWorkbookComesAsXlsx()
        {
            RecipeProducts vRecipes = new RecipeProducts();
            // Passing false keeps the stored ingredient costs of 10 and 4. Double rum has no rate,
            // so its selling prices are 0.00, its gross profit is minus its 10.00 cost, and its
            // percentage shows 0.00%.
            Report vReport = vRecipes.RecipeProductsReport(false);

            // For the mojito, 57.50 / 1.15 = 50.00 excl. and the cost is 10 + 4 = 14, giving a
            // profit of 36 and 36 / 50 = 72%. 50 ml of a 750 ml bottle shows as 0.07 Unit, and 50
            // ml of 25 ml tots shows as 2 Units.
            Assert.Equal(new[] { "", "", "Double rum|Measurement|Cost Price (Excl.)", "Rum tot|50 ml - 2 Units|10.00", "", "|Recipe Cost Price (Excl.):|10.00",
                "|Recipe Selling Price (Incl.):|0.00", "|Recipe Selling Price (Excl.):|0.00", "|Recipe Gross Profit (Excl.):|-   10.00", "|Recipe Gross Profit % (Excl.):|0.00%", "", "",
                "Mojito|Measurement|Cost Price (Excl.)", "Rum|50 ml - 0.07 Unit|10.00", "Lime|2 - 2 Units|4.00", "", "|Recipe Cost Price (Excl.):|14.00",
                "|Recipe Selling Price (Incl.):|57.50", "|Recipe Selling Price (Excl.):|50.00", "|Recipe Gross Profit (Excl.):|36.00", "|Recipe Gross Profit % (Excl.):|72.00%" }, Rows(vReport));
            // Row 13 of the sheet holds Mojito, the same place it has in the rows above, so the
            // workbook follows the report's layout.
            using (XLWorkbook vBook = new XLWorkbook(new MemoryStream(vRecipes.GetBytes())))
            {
                Assert.Equal("Recipe Products", vBook.Worksheet(1).Name);
                Assert.Equal("Mojito", vBook.Worksheet(1).Cell(13, 1).GetString());
            }
        }

        [Fact]
        public void RecalculatingCostsIngredientsAtTheirLastPricesAndSmallProductsAsAShareOfTheirMaster()
        {
            // Doubling the bottle cost makes a recalculated 50 ml measure cost 300 × 50 / 750 =
            // 20. This holds both for the rum itself and for the tot, which is costed as a share
            // of its master.
            TestDatabase.Execute("UPDATE SdlProducts SET CostPrice=300 WHERE ProductID=21");

            // The second true adds a heading block. Generated on carries the time of the run, so
            // only its start is compared.
            string[] vRows = Rows(new RecipeProducts().RecipeProductsReport(true, true));

            Assert.Equal(new[] { "Harbour Lodge", "", "Recipe Products", "Generated on", "This report displays a list of each recipe with the Cost Price, Selling Price and GP%. \nAlong with any products linked to that recipe." },
                vRows.Take(5).Select(r => r.StartsWith("Generated on") ? "Generated on" : r));
            Assert.Contains("Rum tot|50 ml - 2 Units|20.00", vRows);
            Assert.Contains("Rum|50 ml - 0.07 Unit|20.00", vRows);
            // A cost of 20 + 4 = 24 against 50.00 excl. gives (50 − 24) / 50 = 52%.
            Assert.Contains("|Recipe Cost Price (Excl.):|24.00", vRows);
            Assert.Contains("|Recipe Gross Profit % (Excl.):|52.00%", vRows);
        }

        [Fact]
        public void RecalculatingCostsASmallProductOfABulkDryMasterPerKgAndKeepsTheStoredCostOfAnIngredientTheCacheLacks()
        {
            // A 500 gram sachet of sugar bought by the kg at 20, and mint added after the product cache was loaded.
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID,IsSmallProduct,MasterProductID,SalesQuantity,MeasurementTypeID,IsBulkProduct,CostPrice) VALUES " +
                "(25,'Sugar sachet',3,1,26,500,2,0,0),(26,'Sugar',3,0,NULL,0,2,1,20)",
                "INSERT INTO SdlRecipeProducts (RecipeID,ProductID,Quantity,CostPrice) VALUES (20,25,500,1)");
            // Reading the cache here loads it before mint is inserted, so the report meets an
            // ingredient the cache does not know.
            Assert.NotEmpty(BelraBex.SdlCache.Products);
            TestDatabase.Execute("INSERT INTO SdlProducts (ProductID,Name,ProductTypeID) VALUES (27,'Mint',3)", "INSERT INTO SdlRecipeProducts (RecipeID,ProductID,Quantity,CostPrice) VALUES (20,27,1,3)");

            string[] vRows = Rows(new RecipeProducts().RecipeProductsReport(true));

            // 500 gram of sugar at 20 per kg costs 0.5 × 20 = 10, replacing the stored 1.
            Assert.Contains("Sugar sachet|500 gram - 1 Unit|10.00", vRows);
            // Mint keeps its stored 3, so rum 10 + lime 4 + sugar 10 + mint 3 = 27.
            Assert.Contains("|Recipe Cost Price (Excl.):|27.00", vRows);
        }
    }
}
