/*
 * Checks how payments, tips, gratuities and discounts are written to tab 7. The card tests open a
 * loopback TcpListener as the socket terminal and set the approvals through the static
 * PayBayInterface switches, then reset its Charges afterwards. Stored amounts are compared column
 * by column.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using BelraBex;
using BelraBex.Structs;
using Suite.Tests;
using Xunit;

namespace StandalonePOS.Tests
{
    public class PaymentTests : PosDatabase
    {
        [Fact]
        public void ACashPaymentIsTenderedLessChangeAndItsTipGoesToTheTipUserOrToATipAccountUnderTheTabUser()
        {
            // The struct is reused: the second call below changes only the tip target, so both
            // payments are stored and each check covers two rows.
            POSPaymentStruct vPayment = new POSPaymentStruct { Tendered = 50, Change = 8, PaymentTypeID = 1, PosTabID = 7, PosTerminalID = "T1", PosTabUserID = 5, TipUserID = 6, Gratuity = 5 };
            POSResponseStruct vResponse = Transactions.AddPOSPayment(vPayment, 5);
            vPayment.TipUserID = 0;
            vPayment.TipAccountID = 40;
            Assert.True(Transactions.AddPOSPayment(vPayment, 5).Result);

            Assert.True(vResponse.Result);
            // Tendered less change gives the amount, 50 - 8 = 42. It is stored negative, with the
            // change kept beside it.
            Assert.Equal("-42.00|8.00|Cash|1|1|5|T1 / -42.00|8.00|Cash|1|1|5|T1", Rows("Amount,CashChangeAmount,Comments,PaymentTypeID,IsPOSPrinted,UserID,POSTerminalID", "PaymentTypeID IS NOT NULL"));
            // Gratuity 5 becomes an expense line with tax 5 - 5/1.15 = 0.65. With a tip user it is
            // booked to user 6; with a tip account it goes to account 40 under tab user 5.
            Assert.Equal("5.00|Gratuity|2|6|-|0.65|VAT|6 / 5.00|Gratuity|2|-|40|0.65|VAT|5",
                Rows("Amount,Comments,ExpenseTypeID,IFNULL(Tip_UserID,'-'),IFNULL(Tip_AccountID,'-'),Tax1,TaxLabel,UserID", "ExpenseTypeID IS NOT NULL"));
        }

        [Fact]
        public void CardPaymentsChargeASerialTerminalFirstASocketTerminalOnceThroughTheSaveAndADeclineSavesNothing()
        {
            // Port 0 lets the system pick a free loopback port. Once started, the listener takes
            // connections into its backlog without any Accept call.
            TcpListener vTerminal = new TcpListener(IPAddress.Loopback, 0);
            vTerminal.Start();
            try
            {
                int vPort = ((IPEndPoint)vTerminal.LocalEndpoint).Port;
                // Device 1 has no address and device 2 points at the listener. The tab's UserID is
                // cleared and the venue flag set before the payments are made by active user 6.
                TestDatabase.Execute("INSERT INTO SdlPaymentDevices (DeviceID,DeviceTypeID,IPAddress,Port) VALUES (1,1,NULL,NULL),(2,2,'127.0.0.1'," + vPort + ")",
                    "UPDATE SdPosTabs SET UserID=NULL",
                    "INSERT INTO SdlVenues (VenueID,AllocateSupervisorPaymentsToWaiter) VALUES (1,1)");
                PaymentDevice vSocketDevice = new PaymentDevice { DeviceID = 2, DeviceTypeID = 2, IPAddress = "127.0.0.1", Port = vPort };
                SdlCache.SocketConnections = new List<SocketConnection> { new SocketConnection(vSocketDevice), new SocketConnection(vSocketDevice) };
                POSPaymentStruct vPayment = new POSPaymentStruct { Tendered = 30, PaymentTypeID = 2, PaymentDeviceID = 1, PosTabID = 7, PosTabUserID = 5 };

                // With cards declined, both the serial and the socket attempt fail with the same
                // message, and no row is stored.
                PayBayInterface.DeclineCards = true;
                POSResponseStruct vSerial = Transactions.AddPOSPayment(vPayment, 6);
                vPayment.PaymentDeviceID = 2;
                POSResponseStruct vSocket = Transactions.AddPOSPayment(vPayment, 6);
                Assert.Equal("False Could not process credit card transaction ! False Could not process credit card transaction !", vSerial.Result + " " + vSerial.ResponseMessage + " " + vSocket.Result + " " + vSocket.ResponseMessage);
                Assert.Equal("", Rows("Amount", "TransactionID>0"));

                PayBayInterface.DeclineCards = false;
                PayBayInterface.DeviceTip = 4;
                Assert.True(Transactions.AddPOSPayment(vPayment, 6).Result);
                vPayment.PaymentDeviceID = 1;
                vPayment.Tendered = 12;
                // The serial reference ends 000002, following the socket charge's 000001, so the
                // declined attempts used no number.
                Assert.True(Transactions.AddPOSPayment(vPayment, 6).Result);

                // The socket payment, the tip keyed in on its terminal, then the serial payment,
                // stored negative as every payment is; all under the waiter.
                Assert.Equal("-30.00|PB2-000001|5|2|NULL / 4.00|PB2-000001|5|NULL|2 / -12.00|PB1-000002|5|2|NULL",
                    Rows("Amount,CreditCardReference,UserID,IFNULL(PaymentTypeID,'NULL'),IFNULL(ExpenseTypeID,'NULL')", "TransactionID>0"));
            }
            finally
            {
                vTerminal.Stop();
                // Charges is static, so it is emptied here for the tests that follow.
                PayBayInterface.Charges.Clear();
            }
        }

        [Fact]
        public void ACardPaymentOnASocketTerminalThatCannotBeReachedSavesNothing()
        {
            // The listener is stopped right after it gets a port, which leaves a loopback port
            // that nothing listens on.
            TcpListener vTerminal = new TcpListener(IPAddress.Loopback, 0);
            vTerminal.Start();
            int vPort = ((IPEndPoint)vTerminal.LocalEndpoint).Port;
            vTerminal.Stop();
            TestDatabase.Execute("INSERT INTO SdlPaymentDevices (DeviceID,DeviceTypeID,IPAddress,Port) VALUES (2,2,'127.0.0.1'," + vPort + ")");
            SdhTransaction vPayment = new SdhTransaction { Amount = -20, PaymentTypeID = 2, PaymentDeviceID = 2, PosTabID = 7 };

            // The socket charge cannot connect, so the save returns false and no transaction row
            // exists.
            Assert.False(Transactions.SaveNewTransaction(ref vPayment, -1, -1, -1, 2, true, 5));
            Assert.Equal(0, Count("SdTransactions", "1=1"));
        }

        [Fact]
        public void AGratuityIsARoundedPercentageOfTheBalanceForTheTipAccountChargedByTheActiveUser()
        {
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,Amount) VALUES (1,7,85.45),(2,7,-10)");

            // The balance is 85.45 - 10 = 75.45. Ten percent of that is 7.545, stored as 7.55,
            // with tax 7.55 - 7.55/1.15 = 0.98.
            Assert.True(Transactions.AddPOSGratuity(new POSTenderedStruct { Percentage = 10, TipAccountID = 40 }, 7, "T1", 6));

            Assert.Equal("7.55|0.98|VAT|40|6|6|1|T1", Rows("Amount,Tax1,TaxLabel,Tip_AccountID,ChargedByUserID,UserID,IsPOSPrinted,POSTerminalID", "TransactionID>=1000 AND Tip_UserID IS NULL"));
        }

        [Fact]
        public void ADiscountIsNegativeTaxedBookedUnderTheTabOwnerPrintsTheNonProductLinesAndIsLogged()
        {
            TestDatabase.Execute("INSERT INTO SdTransactions (TransactionID,PosTabID,ProductID,Amount,PaymentTypeID,IsPOSPrinted) VALUES (1,7,20,100,NULL,0),(2,7,NULL,-20,1,0)");

            // Ten percent of the balance, 100 - 20 = 80, gives -8.00 with tax -1.04. The empty
            // reason becomes 'Discount', and the line is booked to user 5 while user 6 charged it.
            Assert.True(Transactions.AddPOSDiscount(new POSTenderedStruct { Percentage = 10 }, 7, "T1", 6, "", -1));
            // A fixed 5.00 added by user 5 with supervisor 6 keeps the reason as its comment and
            // leaves ChargedByUserID NULL.
            Assert.True(Transactions.AddPOSDiscount(new POSTenderedStruct { Amount = 5 }, 7, "T1", 5, "Birthday", 6));

            Assert.Equal("-8.00|-1.04|Discount|5|6|1 / -5.00|-0.65|Birthday|5|NULL|1", Rows("Amount,Tax1,Comments,UserID,IFNULL(ChargedByUserID,'NULL'),IsPOSPrinted", "ExpenseTypeID=1"));
            // Only the payment line is marked printed; the product line stays unprinted.
            Assert.Equal("0 / 1", Rows("IsPOSPrinted", "TransactionID IN (1,2)"));
            Assert.Equal(1, Count("SdPosActivityLog", "Activity='Discount added by Sue Super' AND UserID=6"));
            Assert.Equal(1, Count("SdPosActivityLog", "Activity='Discount added. Supervisor Override by Sue Super' AND UserID=5"));
        }
    }
}
