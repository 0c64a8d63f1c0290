/*
 * Tests voiding point-of-sale lines against a seeded test database. Lines not yet printed are
 * cancelled outright with their modifiers, printed lines are voided with a reason and their stock
 * is lost or re-entered, and a recipe sale moves each ingredient's stock. Each test inserts its
 * rows, calls the Transactions methods, then reads the resulting tables back. The load helper
 * rebuilds transaction objects from those rows, so a second void sees what the first one wrote.
 */
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using Suite.Tests;
using Xunit;

namespace StandalonePOS.Tests
{
    public class VoidTests : PosDatabase
    {
        /// <summary>
        /// Loads each ID into a fresh SdhTransaction, keeping the order the IDs were passed in.
        /// </summary>
        private static List<SdhTransaction> load(params int[] pIDs)
        {
            return pIDs.Select(id => { SdhTransaction t = new SdhTransaction(); t.Load(id); return t; }).ToList();
        }

        [Fact]
        public void UnprocessedLinesAreCancelledWithTheirModifiersAndPrintedOnesHandedBack()
        {
            // Tab 7 holds an unprinted Burger (1) with its Cheese modifier (2), a printed Beer (3)
            // and an unprinted Cola (4).
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,Amount,Comments,IsPOSPrinted,Modifier_TransactionID) VALUES " +
                "(1,7,20,10,'Burger',0,NULL),(2,7,21,1,'Cheese',0,1),(3,7,22,5,'Beer',1,NULL),(4,7,23,3,'Cola',0,NULL)");

            Transactions.VoidPOSUnprocessed(Transactions.GetPosUnprocessedTransactions(true, 7), 7, 6, -1);
            POSVoidResponseStruct vSecond = Transactions.VoidPOSUnprocessed(load(1, 3), 7, 6, -1);

            // Only the printed Beer is handed back, as a line still to be voided the normal way.
            Assert.Equal(new[] { 3 }, vSecond.Trans.Select(t => t.TransactionID));
            Assert.Equal("1 / 2 / 4", Rows("TransactionID", "TransactionID<100 AND Cancel_TransactionID IS NOT NULL"));
            Assert.Equal(3, Count("SdTransactionLog", "Reason='Cancelled (Unprocessed)' AND UserID=6"));
            Assert.Equal(0m, Dec("SELECT SUM(Amount) FROM SdTransactions WHERE TransactionID<>3"));
            Assert.Equal(1, Count("SdPosActivityLog", "1=1"));
            // The single activity entry lists the top-level lines first and the modifier after
            // them: Burger, Cola, then Cheese.
            Assert.Equal(1, Count("SdPosActivityLog", "Activity='- Void Unprocessed Transaction(s): Burger ,Cola ,Cheese'"));
        }

        [Fact]
        public void VoidedLinesAndTheirModifiersAreCancelledWithTheReasonAndTheirStockLostOrReEntered()
        {
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name,IsStockItem) VALUES (20,'Burger',1),(21,'Cheese',1),(22,'Sauce',1),(23,'Service',0)",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,StorageAreaID,Quantity,Amount,Comments,IsPOSPrinted,Modifier_TransactionID,ModifierExpenseTranID,ExpenseTypeID,RecipeCredit_TransactionID) VALUES " +
                "(10,7,20,2,2,20,'Burger',1,NULL,NULL,NULL,NULL),(11,7,21,2,1,2,'Cheese',1,10,NULL,NULL,NULL),(12,7,22,2,1,1,'Sauce',1,NULL,10,NULL,NULL)," +
                "(13,7,NULL,NULL,1,3,'Gratuity',1,NULL,NULL,2,NULL),(14,7,20,2,1,0,'Credit',1,NULL,NULL,NULL,10)");

            // True is expected for Cheese with the gratuity, and false once the Burger is in the
            // list.
            Assert.True(Transactions.ReEnterIntoStock(load(11, 13)));
            Assert.False(Transactions.ReEnterIntoStock(load(13, 10)));
            // Only 11 and 13 are passed, yet 12 is returned and cancelled with 11. Its log rows
            // carry user 8, and supervisor 6 is on every row except the Sauce row. The gratuity is
            // named in the void log but not returned.
            POSVoidResponseStruct vFirst = Transactions.VoidPOSTransactions(load(11, 13), "", "Wrong order", false, 7, 5, 9, 8, 6);
            // The second void passes true and no supervisor (-1), which logs NULL for the
            // supervisor.
            POSVoidResponseStruct vSecond = Transactions.VoidPOSTransactions(load(10), "", "Sent back", true, 7, 5, 9, 6, -1);

            Assert.Equal(new[] { 11, 12 }, vFirst.Trans.Select(t => t.TransactionID));
            Assert.Equal("- Void Transaction(s) : Cheese, Gratuity, Sauce. Supervisor Override by Sue Super", vFirst.VoidLog);
            Assert.Equal("10 / 11 / 12 / 13", Rows("TransactionID", "TransactionID<14 AND Cancel_TransactionID IS NOT NULL"));
            Assert.Equal("11|Wrong order|8|6 / 12|Wrong order|8|NULL / 13|Wrong order|8|6 / 10|Sent back|6|NULL",
                TestDatabase.Scalar("SELECT GROUP_CONCAT(CONCAT_WS('|',TransactionID,Reason,UserID,IFNULL(SupervisorUserID,'NULL')) SEPARATOR ' / ') FROM SdTransactionLog").ToString());
            Assert.Equal("5|1|1", Rows("ChargedByUserID,StockUpdated,StockExcluded", "TransactionID=11"));
            // Only Cheese and Sauce, from the first void, are booked as stock losses; the gratuity
            // has no product.
            Assert.Equal("11|21|1.0000|Wrong order / 12|22|1.0000|Wrong order", TestDatabase.Scalar("SELECT GROUP_CONCAT(CONCAT_WS('|',TransactionID,ProductID,Quantity,Reason) ORDER BY TransactionID SEPARATOR ' / ') FROM SdStockLoss").ToString());
            // The Burger's quantity of 2 goes back to stock on hand in area 2.
            Assert.Equal(2m, Dec("SELECT Quantity FROM SdStockOnHand WHERE ProductID=20 AND StorageAreaID=2"));
        }

        [Fact]
        public void ARecipeWithANestedRecipeMovesEachIngredientsStockInItsStorageArea()
        {
            // Recipe 50 takes 50 of Gin (sold per 750) and 2 of the Syrup recipe. Syrup takes 10
            // Gin and 20 of bulk Sugar water. Terminal 9 maps Gin's category 8 to storage area 4.
            TestDatabase.Execute(
                "INSERT INTO SdlProducts (ProductID,Name,ProductTypeID,IsRecipe,SalesQuantity,IsBulkProduct,MeasurementTypeID) VALUES " +
                "(50,'Gin and syrup',3,1,0,0,NULL),(31,'Gin',8,0,750,0,NULL),(40,'Syrup',3,1,0,0,NULL),(35,'Sugar water',3,0,0,1,1)",
                "INSERT INTO SdlRecipeProducts (RecipeID,ProductID,Quantity) VALUES (50,31,50),(50,40,2),(40,31,10),(40,35,20)",
                "INSERT INTO SxTerminalCategories (TerminalID,CategoryID,StorageAreaID) VALUES (9,8,4)",
                "INSERT INTO SxRecipeTransactionCost (TransactionID,ProductID,CostPrice) VALUES (70,31,10)");

            // The expected figures fit 3 of recipe 50 with area 2 as fallback. Gin is 3×50/750 =
            // 0.2 out of area 4, and Syrup is 3×2 = 6 out of area 2. Sugar water is 6×20 = 120,
            // booked as 0.12 in area 2. The Syrup's own 10 Gin adds nothing to Gin's figure.
            Transactions.UpdateRecipeStockOnHand(2, 3, 50, true, 6, 9, 70);

            Assert.Equal("31|4|-0.2000 / 35|2|-0.1200 / 40|2|-6.0000",
                TestDatabase.Scalar("SELECT GROUP_CONCAT(CONCAT_WS('|',ProductID,StorageAreaID,Quantity) ORDER BY ProductID SEPARATOR ' / ') FROM SdStockOnHand").ToString());
            // The Gin movement costs 150, drawn from the cost price of 10 recorded for transaction
            // 70.
            Assert.Equal(150m, Dec("SELECT CostPrice FROM SdStockMovements WHERE ProductID=31"));
        }
    }
}
