/*
 * Checks how products are charged to POS tab 7 and how charged lines are edited later. Each test
 * seeds rows, calls a Transactions method and compares the stored columns, listed in order and
 * joined by '|', with worked values.
 */
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using Suite.Tests;
using Xunit;
using static StandalonePOS.Transactions;

namespace StandalonePOS.Tests
{
    public class ChargeTests : PosDatabase
    {
        [Fact]
        public void AProductIsChargedWithTaxPackageTerminalPromotionalValueAndItsModifierLines()
        {
            // Rate name 4 is a package. The two seeded charges of product 20 differ in price and
            // are 800 ms apart.
            TestDatabase.Execute(
                "INSERT INTO SdlRateNames (RateNameID,Name,IsPackage) VALUES (4,'Half board',1)",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,Quantity,UnitPrice,Amount,DateCreated) VALUES (1,7,20,1,30,30,'2026-01-01 10:00:00.100'),(2,7,20,1,34,34,'2026-01-01 10:00:00.900')");
            // This expense line goes in through Trans, so the call sets its TransactionID and ties
            // it to the product line.
            SdhTransaction vCheese = new SdhTransaction(TransactionTypes.ChargedExpense) { Comments = "Extra cheese", Amount = 2, PosTabID = 7 };

            POSChargeResponse vResponse = Transactions.ChargePOSTransactionProduct(new POSProductChargeStruct {
                ProductID = 20, CategoryID = 3, Qty = 2, Price = 23, PosTabID = 7, PosRateRuleID = 5, Product = new SdhProduct { Description = "Burger" },
                TranComment = "*No onion\n", Terminal = new Terminal.POSTerminal { TerminalNo = "T1", RateNameID = 4 }, StorageAreaID = 2,
                ModifierList = new List<ModifierDetailsStruct>(), Trans = new List<SdhTransaction> { vCheese }, ActiveUserID = 5 });

            Assert.True(vResponse.Saved);
            // Price is the line total, so Qty 2 gives a unit price of 11.50. The comment text adds
            // a display-only row with ID -2 and zero price, placed before the expense line.
            Assert.Equal(new[] { vResponse.TransID + " Burger 11.50 23.00", "-2 *No onion 0.00 0.00", vCheese.TransactionID + " Extra cheese 2.00 2.00" },
                vResponse.Transactions.Select(t => t.TransactionID + " " + t.Description + " " + t.UnitPrice.ToString("0.00") + " " + t.Total.ToString("0.00")));
            // Tax1 matches 15% included in the price: 23 - 23/1.15 = 3.00. PromotionalValue 34.00
            // is the amount of the seeded line stamped later.
            Assert.Equal("23.00|2|3.00|VAT|4|34.00|T1|2|5|0|0|1", Rows("Amount,Quantity,Tax1,TaxLabel,PackageID,PromotionalValue,POSTerminalID,StorageAreaID,UserID,IsPOSPrinted,StockUpdated,StockExcluded", "TransactionID=" + vResponse.TransID));
            // Because the terminal's rate name is a package, RateNameID stays a SQL NULL rather
            // than 4.
            Assert.Equal(System.DBNull.Value, TestDatabase.Scalar("SELECT RateNameID FROM SdTransactions WHERE TransactionID=" + vResponse.TransID));
            Assert.Equal(vResponse.TransID.ToString(), Rows("ModifierExpenseTranID", "TransactionID=" + vCheese.TransactionID));
        }

        [Fact]
        public void AProductChargedWithoutModifierTextOrModifierListHasNoModifierLines()
        {
            POSChargeResponse vResponse = Transactions.ChargePOSTransactionProduct(new POSProductChargeStruct {
                ProductID = 20, Qty = 1, Price = 12, PosTabID = 7, Product = new SdhProduct { Description = "Burger" }, Terminal = new Terminal.POSTerminal { TerminalNo = "T1", RateNameID = 4 },
                ActiveUserID = 5 });

            Assert.True(vResponse.Saved);
            Assert.Equal(new[] { vResponse.TransID }, vResponse.Transactions.Select(t => t.TransactionID));
        }

        [Fact]
        public void AQuantityChangeOnAPrintedLineReturnsTheStockOrRecordsTheLossOfTheDifference()
        {
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name) VALUES (20,'Burger')",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,StorageAreaID,Quantity,UnitPrice,Amount,Tax1ID,IsPOSPrinted) VALUES (1,7,20,2,3,10,30,1,1),(2,7,20,2,3,10,30,1,1)");
            POSEditTransStruct vEdit = new POSEditTransStruct { TranIDs = new List<int> { 1 }, IsQty = true, NewVal = 1, Tendered = new POSTenderedStruct { Percentage = 1 }, PosTabID = 7 };

            // Qty goes from 3 to 1 on a printed line with the flag true. The amount becomes 1 x 10
            // = 10.00, tax is 10 - 10/1.15 = 1.30, and the 2 dropped units go back on hand.
            Assert.True(Transactions.EditPOSTransactions(vEdit, true, 5));
            Assert.Equal("10.00|1|1.30", Rows("Amount,Quantity,Tax1", "TransactionID=1"));
            Assert.Equal(2m, Dec("SELECT Quantity FROM SdStockOnHand WHERE ProductID=20 AND StorageAreaID=2"));

            vEdit.TranIDs = new List<int> { 2 };
            vEdit.SupervisorUserID = 6;
            // With the flag false and a supervisor, the 2 units are recorded as a loss instead,
            // and the log entry goes to user 6.
            Assert.True(Transactions.EditPOSTransactions(vEdit, false, 6));
            Assert.Equal("10.00|1|5", Rows("Amount,Quantity,ChargedByUserID", "TransactionID=2"));
            Assert.Equal(2m, Dec("SELECT Quantity FROM SdStockLoss WHERE TransactionID=2"));
            Assert.Equal(1, Count("SdPosActivityLog", "Activity=' - Qty changed on product Burger. Supervisor Override by Sue Super' AND UserID=6"));
        }

        [Fact]
        public void APriceOverrideLeavesStockAloneADoubleCannotGoToNoneAndARepeatIsLogged()
        {
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,StorageAreaID,Quantity,UnitPrice,Amount,Tax1ID,IsPOSPrinted,IsPOSDouble) VALUES (3,7,20,2,2,5,10,1,0,0),(4,7,20,2,2,5,10,1,1,1)");

            // A tendered amount without IsQty replaces the unit price: 7 x 2 = 14.00 and tax 14 -
            // 14/1.15 = 1.83. No stock row is written.
            Assert.True(Transactions.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { 3 }, Tendered = new POSTenderedStruct { Amount = 7 }, PosTabID = 7 }, true, 5));
            Assert.Equal("14.00|7.00|2|1.83", Rows("Amount,UnitPrice,Quantity,Tax1", "TransactionID=3"));
            Assert.Equal(0, Count("SdStockOnHand", "ProductID=20"));

            // A quantity of 0 on the printed double line is refused, and the row keeps 2 and
            // 10.00.
            Assert.False(Transactions.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { 4 }, IsQty = true, NewVal = 0, PosTabID = 7 }, true, 5));
            Assert.Equal("2|10.00", Rows("Quantity,Amount", "TransactionID=4"));

            SdhTransaction vRepeat = new SdhTransaction();
            vRepeat.Load(3);
            vRepeat.Quantity = 3;
            vRepeat.Amount = 21;
            // The repeat edit saves the loaded line's new quantity and amount as given and logs
            // 'Qty changed' under user 6.
            Assert.True(Transactions.EditRepeatTransaction(vRepeat, 7, 6));
            Assert.Equal("21.00|3|5", Rows("Amount,Quantity,ChargedByUserID", "TransactionID=3"));
            Assert.Equal(1, Count("SdTransactionLog", "TransactionID=3 AND Reason='Qty changed' AND UserID=6"));
        }
    }
}
