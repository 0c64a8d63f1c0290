/*
 * Checks returns, refunds and rate rule discounts on tab 7. The constructor seeds a stock item
 * costing 6.5, a recipe and a non-stock product. It also seeds three printed lines: 2 burgers for
 * 20, a cocktail for 9 and 1 burger for 10, with the burger lines carrying cost 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using BelraBex.Structs;
using Suite.Tests;
using Xunit;
using static StandalonePOS.Transactions;

namespace StandalonePOS.Tests
{
    public class ReturnTests : PosDatabase
    {
        public ReturnTests()
        {
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID,CostPrice,IsRecipe,IsStockItem) VALUES (20,'Burger',3,6.5,0,1),(50,'Cocktail',3,0,1,0),(23,'Service',3,0,0,0)",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,StorageAreaID,SalesDepartmentID,Quantity,UnitPrice,Amount,Tax1,Comments,IsPOSPrinted,CostPrice) VALUES " +
                "(1,7,20,2,4,2,10,20,2.61,'Burger',1,5),(2,7,50,2,4,1,9,9,1.17,'Cocktail',1,0),(3,7,20,2,4,1,10,10,1.30,'Burger',1,5)");
        }

        [Fact]
        public void LinesMarkedAsReturnsAreNegatedUnprintedAndRecostedButRecipesAreNot()
        {
            Assert.True(Transactions.MarkTransactionsAsReturns(new List<int> { 1, 2 }, 6));

            Assert.Equal("-20.00|-10.00|-2.61|1|0|Burger (R)|6.5000 / 9.00|9.00|1.17|0|1|Cocktail|0.0000",
                Rows("Amount,UnitPrice,Tax1,ReturnedType,IsPOSPrinted,Comments,CostPrice", "TransactionID IN (1,2)"));
            Assert.Equal(1, Count("SdTransactions", "TransactionID=1 AND ReturnedDate>'2020-01-01'"));
            Assert.Equal(1, Count("SdTransactionLog", "TransactionID=1 AND Reason=' - Marked as Returned'"));
        }

        [Fact]
        public void ReturnedStockBroughtBackIsOnHandWithItsReasonAndOtherwiseLost()
        {
            Assert.True(Transactions.DoPOSReturns(new List<POSReturnStock> {
                new POSReturnStock { TransID = 1, BringBack = true, ReturnReason = "Cold" }, new POSReturnStock { TransID = 3, BringBack = false, ReturnReason = "Dropped" } }, 6, 9));

            Assert.Equal("2.0000|5.0000|1", TestDatabase.Scalar("SELECT CONCAT_WS('|',Quantity,CostPrice,TransactionID) FROM SdStockMovements WHERE ProductID=20"));
            Assert.Equal(2m, Dec("SELECT Quantity FROM SdStockOnHand WHERE ProductID=20 AND StorageAreaID=2"));
            // The loss row gets the reason 'Returned' rather than the given 'Dropped', and only
            // the brought-back line keeps its own reason.
            Assert.Equal("1.0000|Returned|2|4|7", TestDatabase.Scalar("SELECT CONCAT_WS('|',Quantity,Reason,StorageAreaID,SalesDepartmentID,PosTabID) FROM SdStockLoss WHERE TransactionID=3"));
            Assert.Equal("Cold|1|1 / |1|1", Rows("IFNULL(ReturnedReason,''),StockUpdated,IsStockProcessed", "TransactionID IN (1,3)"));
        }

        [Fact]
        public void ARefundIsAnExpenseLineOnTheTab()
        {
            TestDatabase.Execute("INSERT INTO SdlExpenseTypes (ExpenseTypeID,Description) VALUES (3,'Refund')");

            Assert.True(Transactions.AddPOSRefund(new POSRefundStruct { ExpenseTypeID = 3, ActiveUserID = 6, Amount = 15, PosTabID = 7, PosTerminalID = "T1", TerminalID = "PC1" }));
            // A zero amount is refused, so the check below finds a single refund row.
            Assert.False(Transactions.AddPOSRefund(new POSRefundStruct { ExpenseTypeID = 3, Amount = 0, PosTabID = 7 }));

            // The comment comes from expense type 3's description, and the amount stays positive.
            Assert.Equal("15.00|3|Refund|1|1|T1|PC1|6", Rows("Amount,ExpenseTypeID,Comments,IsExpense,IsPOSPrinted,POSTerminalID,TerminalID,UserID", "TransactionID>=1000"));
        }

        [Fact]
        public void RateRuleDiscountsAreAnAmountOrAPercentageOfTheRatePriceAndAreNotSaved()
        {
            // Every day of the current month is priced 15 for product 20 at the venue's default
            // rate 4, so the test holds on any date.
            TestDatabase.Execute(
                "INSERT INTO SdlVenues (VenueID,DefaultRateNameID) VALUES (1,4)",
                "INSERT INTO SdMonthRates (RateNameID,ProductID,MonthVal,YearVal,RateType,Unit) VALUES (4,20," + DateTime.Now.Month + "," + DateTime.Now.Year + ",0,'" + string.Join(",", Enumerable.Repeat("15", 31)) + "')");

            List<SdhTransaction> vDiscounts = Transactions.ChargeRateRuleDiscount(new List<SdlModifierRules> {
                new SdlModifierRules { ModifierRuleID = 1, ReplaceValueY = 2.5 }, new SdlModifierRules { ModifierRuleID = 2, ReplaceValueY = 20 } }, 20, -1, 7, "T1", 6);

            // 2.5 is taken as an amount and 20 as a percentage, 20% of 15 = 3, and both are
            // negated.
            Assert.Equal(new[] { -2.5m, -3m }, new[] { vDiscounts[0].Amount, vDiscounts[1].Amount });
            Assert.All(vDiscounts, d => Assert.True(d.ExpenseTypeID == 1 && d.TransactionID == -1 && d.ChargedByUserID == 6 && d.PosTabID == 7));
            // The discounts come back with TransactionID -1, and the table still holds only the
            // three seeded lines.
            Assert.Equal(3, Count("SdTransactions", "TransactionID>0"));
        }
    }
}
