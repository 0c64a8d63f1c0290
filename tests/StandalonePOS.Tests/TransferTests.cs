/*
 * Checks moving tab lines to reservations, rooms and accounts, and changing a payment's type. Each
 * test compares the stored columns and the activity and transaction logs after each call.
 */
using System.Collections.Generic;
using System.Linq;
using BelraBex.Structs;
using Suite.Tests;
using Xunit;

namespace StandalonePOS.Tests
{
    public class TransferTests : PosDatabase
    {
        [Fact]
        public void ATabClosedToAReservationMovesItsLooseLinesAndOneClosedToAnAccountIsTaggedAsTheLicenceSays()
        {
            TestDatabase.Execute(
                "INSERT INTO SdPosTabs (PosTabID,Name,UserID) VALUES (8,'Table 8',5)",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,Amount,ReservationID,IsPrePaid,Cancel_TransactionID) VALUES " +
                "(1,7,10,NULL,0,NULL),(2,7,11,101,0,NULL),(3,7,12,NULL,1,NULL),(4,7,13,NULL,0,99),(5,8,14,NULL,0,NULL)");

            Assert.True(Transactions.TransferPOSTransToRoom(7, 6, new ReserTagInfo { ResID = 100, ContactID = 30, IsConference = true }));
            Assert.True(Transactions.TransferPOSTransToRoom(8, 6, new ReserTagInfo { AccountID = 50, Name = " Acme " }));

            Assert.Equal("1|100|NULL|30|Conf|0 / 2|101|NULL|NULL|NULL|0 / 3|NULL|NULL|NULL|NULL|0 / 4|NULL|NULL|NULL|NULL|0 / 5|NULL|50|NULL|Acc|0",
                Rows("TransactionID,IFNULL(ReservationID,'NULL'),IFNULL(AccountID,'NULL'),IFNULL(ContactID,'NULL'),IFNULL(FolioTag,'NULL'),IsTransferred", "TransactionID<100"));
            // Both tabs end closed, while IsTransferred stays 0 on every line.
            Assert.Equal(2, Count("SdPosTabs", "IsClosed=1"));
            Assert.Equal(1, Count("SdPosActivityLog", "PosTabID=7 AND Activity='Closed to reservation : folio# 100' AND UserID=6"));
            Assert.Equal(1, Count("SdPosActivityLog", "PosTabID=8 AND Activity='Closed to account : Acme'"));
        }

        [Fact]
        public void LinesGoToTheirOwnRoomsOrAllToOneRoomThatIsNotTentative()
        {
            TestDatabase.Execute(
                "INSERT INTO SdReservations (ReservationID,ReservationStatusID) VALUES (100,2),(102,1)",
                "INSERT INTO SdPosTabs (PosTabID,Name) VALUES (8,'Table 8')",
                "INSERT INTO SdTransactions (TransactionID,PosTabID,Amount,Room_ProductID,ReservationID,IsPOSPrinted,Cancel_TransactionID) VALUES " +
                "(1,7,10,100,NULL,1,NULL),(2,7,11,102,101,1,NULL),(3,7,12,NULL,NULL,1,NULL),(4,8,5,NULL,NULL,0,NULL),(5,8,6,NULL,NULL,1,NULL),(6,8,7,NULL,NULL,0,9)");

            Assert.True(Transactions.TransferPOSTransDirectlyToRoom(7, 6));
            Assert.Equal("1|100 / 2|101 / 3|NULL", Rows("TransactionID,IFNULL(ReservationID,'NULL')", "PosTabID=7"));
            Assert.Equal(1, Count("SdPosActivityLog", "PosTabID=7 AND Activity='Closed to multiple reservations'"));

            Assert.Equal(new[] { 4 }, Transactions.GetPosUnprocessedTransactions(true, 8).Select(t => t.TransactionID));
            Assert.Equal(new[] { 4, 5 }, Transactions.GetPosUnprocessedTransactions(false, 8).Select(t => t.TransactionID).OrderBy(i => i));
            Assert.False(Transactions.AllPOSTransactionsAllocated(8));
            Assert.False(Transactions.AllocateTransDirectlyToRoom(102, 8, 6));
            Assert.False(Transactions.AllPOSTransactionsAllocated(8));
            Assert.True(Transactions.AllocateTransDirectlyToRoom(100, 8, 6));
            Assert.True(Transactions.AllPOSTransactionsAllocated(8));
            Assert.Equal("4|100 / 5|100 / 6|NULL", Rows("TransactionID,IFNULL(Room_ProductID,'NULL')", "PosTabID=8"));
            Assert.Equal(2, Count("SdTransactionLog", "Reason='Allocated to room'"));
        }

        [Fact]
        public void APaymentGetsAnotherTypeWithItsDescriptionAndTheChangeIsLogged()
        {
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,Amount,PaymentTypeID,Comments) VALUES (1,7,-20,1,'Cash')");

            // The comment is replaced by the new type's description.
            Assert.True(Transactions.EditPosPaymentTransaction(1, 2, 7, 6));

            Assert.Equal("2|Card", Rows("PaymentTypeID,Comments", "TransactionID=1"));
            Assert.Equal(1, Count("SdPosActivityLog", "Activity='User changed payment type from Cash to Card' AND UserID=6"));
        }
    }
}
