/*
 * Checks the line list a tab shows, built by GetTransactions, and the storing of process messages.
 * The constructor seeds contact 30, accounts 50 and 51, and reservation 100 for contact 30, so
 * allocated lines can be shown against a named guest or account. rows() reduces each listed line
 * to ID, description, quantity, unit price and total.
 */
using System.Collections.Generic;
using System.Linq;
using RemoteReservations;
using Suite.Tests;
using Xunit;
using static StandalonePOS.Transactions;

namespace StandalonePOS.Tests
{
    public class TabTests : PosDatabase
    {
        public TabTests()
        {
            TestDatabase.Execute(
                "INSERT INTO suite_contacts.SdContacts (ContactID,Firstname,Lastname) VALUES (30,'Ann','Guest')",
                "INSERT INTO suite_contacts.SdAccounts (AccountID,Name) VALUES (50,'Acme'),(51,'Other')",
                "INSERT INTO SdReservations (ReservationID,ContactID) VALUES (100,30)");
        }

        private static string[] rows(List<Transaction> pList)
        {
            return pList.Select(t => t.TransactionID + " " + t.Description + " " + t.Quantity + " " + t.UnitPrice.ToString("0.00") + " " + t.Total.ToString("0.00")).ToArray();
        }

        [Fact]
        public void AnOpenTabListsLiveLinesWithLeviesModifierRowsASeparatorAndItsAllocations()
        {
            TestDatabase.Execute(
                "UPDATE SdPosTabs SET SeparatorIndexes='2' WHERE PosTabID=7",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,Comments,Quantity,UnitPrice,Amount,POSComment,DateCreated,ReservationID,AccountID,LevyID,LevySource_TransactionID,Cancel_TransactionID) VALUES " +
                "(1,7,'Burger',2,10,20,'*No onion\n','2026-01-01 10:00',NULL,NULL,NULL,NULL,NULL)," +
                "(2,7,'Bed levy',1,1,1,'','2026-01-01 10:00:01',NULL,NULL,3,1,NULL)," +
                "(3,7,'Beer',1,5,5,'','2026-01-01 10:01',100,NULL,NULL,NULL,NULL)," +
                "(4,7,'Wine',1,8,8,'','2026-01-01 10:02',NULL,50,NULL,NULL,NULL)," +
                "(5,7,'Void',1,9,9,'','2026-01-01 10:03',NULL,NULL,NULL,NULL,6)");

            List<Transaction> vList = Transactions.GetTransactions(7, false, "----");

            Assert.Equal(new[] { "1 Burger 2 10.50 21.00", "-2 *No onion 0 0.00 0.00", "-2 ---- 0 0.00 0.00", "3 Beer 1 5.00 5.00", "4 Wine 1 8.00 8.00",
                "-1 Allocated To : Ann Guest 1 -5.00 -5.00", "-1 Allocated To : Acme 1 -8.00 -8.00" }, rows(vList));
        }

        [Fact]
        public void AClosedTabOnARemoteAccountShowsTheGuestAndTheRemoteAccountOrThatItIsRemoteWhenTheServiceLacksIt()
        {
            // The remote service is switched on and knows account 777 but not 778.
            SemperRemoteReservations.Active = true;
            SemperRemoteReservations.Accounts["777"] = "Remote Co";
            TestDatabase.Execute(
                "INSERT INTO SdPosTabs (PosTabID,Name,ExternalAccountID,IsClosed) VALUES (9,'Table 9',777,1),(10,'Table 10',778,1)",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,Comments,Quantity,UnitPrice,Amount,DateCreated,ReservationID) VALUES " +
                "(10,9,'Steak',1,30,30,'2026-01-01 10:00',100),(11,9,'Tea',1,6,6,'2026-01-01 10:01',NULL),(12,10,'Tea',1,6,6,'2026-01-01 10:02',NULL)");

            List<Transaction> vList = Transactions.GetTransactions(9, true, null);

            // On the closed tab, the reservation line is allocated to its guest, and the loose
            // line goes to the tab's remote account by name.
            Assert.Equal(new[] { "10 Steak 1 30.00 30.00", "11 Tea 1 6.00 6.00", "-1 Allocated To : Ann Guest 1 -30.00 -30.00", "-1 Allocated To : Remote Co 1 -6.00 -6.00" }, rows(vList));
            // Account 778 is unknown to the service, so the list shows only that the account is
            // remote.
            Assert.Equal(new[] { "12 Tea 1 6.00 6.00", "-1 Allocated To Remote Account 1 -6.00 -6.00" }, rows(Transactions.GetTransactions(10, true, null)));
        }

        [Fact]
        public void ProcessMessagesAreStoredAndAMissingLineStopsTheUpdate()
        {
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,Amount) VALUES (1,7,5),(2,7,6)");

            Assert.True(Transactions.UpdatePOSTransProcessMessage(new List<POSProccessMessageStruct> {
                new POSProccessMessageStruct { TransactionID = 1, Message = "Sent to kitchen" }, new POSProccessMessageStruct { TransactionID = 2, Message = "Sent to bar" } }));
            Assert.Equal("Sent to kitchen", TestDatabase.Scalar("SELECT ProcessMessage FROM SdTransactions WHERE TransactionID=1"));
            Assert.Equal("Sent to bar", TestDatabase.Scalar("SELECT ProcessMessage FROM SdTransactions WHERE TransactionID=2"));

            Assert.False(Transactions.UpdatePOSTransProcessMessage(new List<POSProccessMessageStruct> {
                new POSProccessMessageStruct { TransactionID = 99, Message = "Lost" }, new POSProccessMessageStruct { TransactionID = 1, Message = "Plated" } }));
            Assert.Equal("Sent to kitchen", TestDatabase.Scalar("SELECT ProcessMessage FROM SdTransactions WHERE TransactionID=1"));
        }
    }
}
