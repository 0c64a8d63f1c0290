/*
 * Tests the promotional loss report: each product's promotional value times quantity over the
 * period, then general discounts, with section totals and a grand total, optionally narrowed to
 * one category. The constructor seeds transactions that show what is left out: a cancelled line,
 * one outside the period and one without a rate rule.
 */
using System;
using System.Linq;
using Suite.Tests;
using TorteBex.POS_And_Stock;
using Xunit;

namespace TorteBex.Tests
{
    public class PromotionalLossTests : TorteDatabase
    {
        public PromotionalLossTests()
        {
            TestDatabase.Execute(
                "INSERT INTO SdlProductTypes (ProductTypeID,Name) VALUES (3,'Food'),(4,'Drinks')",
                "INSERT INTO SdlProducts (ProductID,Name,Description,ProductTypeID) VALUES (10,'Burger','Beef burger',3),(11,'Beer','Draught',4)",
                "INSERT INTO SxPOSRateRules (LinkID,ReplaceValue2) VALUES (1,0.5)",
                "INSERT INTO SdTransactions (TransactionID,DateEffective,ProductID,CategoryID,PosRuleCategoryID,POSRateRuleID,POSRateRuleLinkID,POSTerminalIDs,Amount,PromotionalValue,Quantity,Cancel_TransactionID) VALUES " +
                "(1,'2026-03-14 12:00',10,3,NULL,1,1,'T1',30,2.5,3,NULL)," +
                "(2,'2026-03-14 12:05',10,3,NULL,1,1,'T1',10,2.5,1,9)," +
                "(3,'2026-03-20 12:00',10,3,NULL,1,1,'T1',10,2.5,1,NULL)," +
                "(4,'2026-03-14 13:00',11,4,NULL,1,1,'T2',8,1.25,2,NULL)," +
                "(5,'2026-03-14 14:00',NULL,3,3,1,NULL,'T2',0,5,1,NULL)," +
                "(6,'2026-03-14 15:00',12,3,NULL,NULL,NULL,'T2',12,0,1,NULL)");
        }

        [Fact]
        public void TheLossOfEachProductAndOfTheGeneralDiscountsIsListedWithTotalsForThePeriod()
        {
            // -1 for both filters lists every category and terminal.
            Report vReport = new PromotionalLoss().PromotionalLossReport(new DateTime(2026, 3, 14), new DateTime(2026, 3, 15), -1, -1);

            Assert.Equal(new[] { "Effective Date", "Product Code", "Description", "Category", "Terminal", "Quantity", "Promotional Value" }, vReport.Sections[0].Columns.Select(c => c.Header));
            // Each loss is the value times the quantity: Burger 2.5×3 = 7.50 and Beer 1.25×2 =
            // 2.50, totalling 10.00. The general discount adds 5.00, for a grand total of 15.00.
            Assert.Equal(new[] { "", "Promotional Loss By Product",
                "14/03/2026 13:00:00|Beer|Draught|Drinks|T2|2|2.50", "14/03/2026 12:00:00|Burger|Beef burger|Food|T1|3|7.50", "|||||Total:|10.00", "",
                "Promotional Loss By General Discount", "14/03/2026 14:00:00|||Food|T2||5.00", "|||||Total:|5.00", "", "|||||Grand Totals:|15.00" }, Rows(vReport));
            // The section heading spans two cells.
            Assert.Equal(2, vReport.Sections[0].Rows[1].Cells[0].Span);
            // The report covers the chosen period and says what it shows.
            Assert.Equal(new DateTime(2026, 3, 15), vReport.EndDate);
            Assert.StartsWith("This report displays the promotional loss", vReport.Descriptions[0]);

            // Category 3 drops the Beer. The Food discount stays, giving 7.50 + 5.00 = 12.50.
            Assert.Equal(new[] { "", "Promotional Loss By Product", "14/03/2026 12:00:00|Burger|Beef burger|Food|T1|3|7.50", "|||||Total:|7.50", "",
                "Promotional Loss By General Discount", "14/03/2026 14:00:00|||Food|T2||5.00", "|||||Total:|5.00", "", "|||||Grand Totals:|12.50" },
                Rows(new PromotionalLoss().PromotionalLossReport(new DateTime(2026, 3, 14), new DateTime(2026, 3, 15), 3, -1)));
        }
    }
}
