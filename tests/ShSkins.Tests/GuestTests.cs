/*
 * Drives the reservation form SuhReserSkin1 through removing and moving guests on a seeded server.
 * Each test creates guests, reservations and transactions, opens the form, selects a guest row and
 * clicks a button inside Answering. Answering returns each message as "title: text" and can take a
 * callback that drives a child dialog. The checks then read the stored reservation, transactions,
 * activity log and the form's guest grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SdlBase.SemperWCF;
using Xunit;
using static Suite.Tests.Dialogs;

namespace ShSkins.Tests
{
    public class GuestTests : Ui
    {
        /// <summary>
        /// The confirmation every removal asks for before its other checks run; only the main-guest
        /// refusal comes earlier.
        /// </summary>
        private const string Confirm = "Remove guest: Remove the selected guest from this reservation?";

        [Fact]
        public void RemovingAGuestSavesTheReservationWithoutThemCancelsTheirTransactionsAndLogsIt()
        {
            SdlContact lAnn = Guest("Ann", "Smith"), lBob = Guest("Bob", "Jones");
            lBob.Comment = "Vegetarian";
            // The second remark line holds the second guest's name followed by their comment.
            // After the removal only the first line is left, so a line matching name and comment
            // is stripped.
            Reservation(1, lAnn, lBob).Remarks = "Late arrival\r\nBob Jones Vegetarian";
            // This open transaction adds the second confirmation, and is cancelled under user ID 7
            // when the removal goes ahead.
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 1, ReservationID = 1, ContactID = lBob.ContactID, Amount = 50 });
            SuhReserSkin1 lForm = Open(1);
            // Index 0 is the main guest, so index 1 selects the second guest.
            SelectGuest(lForm, 1);

            List<string> lMessages = Answering(() => Get<Button>(lForm, "GuestRemoveButton").PerformClick());

            Assert.Equal(new[] { Confirm, "Transactions: The guest has transactions on this reservation.\nRemoving the guest will reverse them.\nAre you sure?" }, lMessages);
            SdhReservation lSaved = mServer.Reservations.Single();
            Assert.Equal(new[] { "Ann" }, lSaved.Contacts.Select(c => c.Firstname));
            Assert.Equal("Late arrival", lSaved.Remarks);
            Assert.Equal(new object[] { true, 7 }, new object[] { mServer.Transactions[0].IsCancelled, mServer.Transactions[0].CancelUserID });
            Assert.Equal("User deleted guest Bob Jones from reservation", mServer.Activities.Last().Text);
            // The grid is reloaded after saving and holds only the remaining guest.
            Assert.Single((DataView)Get<DataGrid>(lForm, "GuestsDataGrid").DataSource);
        }

        [Fact]
        public void RemovingAGuestWithoutACommentLeavesTheRemarks()
        {
            // The removed guest has no comment, so the remark that names them is kept as it was.
            Reservation(1, Guest("Ann", "Smith"), Guest("Bob", "Jones")).Remarks = "Bob Jones arrives late";
            SuhReserSkin1 lForm = Open(1);
            SelectGuest(lForm, 1);

            Answering(() => Get<Button>(lForm, "GuestRemoveButton").PerformClick());

            SdhReservation lSaved = mServer.Reservations.Single();
            Assert.Equal(new[] { "Ann" }, lSaved.Contacts.Select(c => c.Firstname));
            Assert.Equal("Bob Jones arrives late", lSaved.Remarks);
        }

        [Fact]
        public void RemovalIsRefusedForTheMainGuestAndForGuestsWithClosedOrInvoicedTransactions()
        {
            SdlContact lAnn = Guest("Ann", "Smith"), lBob = Guest("Bob", "Jones"), lCarl = Guest("Carl", "Brown");
            Reservation(1, lAnn, lBob, lCarl);
            // A closed and posted transaction is refused after the confirmation. The invoiced
            // transaction on the third guest is refused with its own message.
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 1, ReservationID = 1, ContactID = lBob.ContactID, IsClosed = true, IsPosted = true });
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 2, ReservationID = 1, ContactID = lCarl.ContactID, InvoiceID = 4 });
            SuhReserSkin1 lForm = Open(1);

            List<string> lMessages = Answering(() =>
            {
                // One click per guest: the main guest gets only the refusal, and each of the
                // others gets the confirmation and then its refusal.
                for (int i = 0; i < 3; i++)
                {
                    SelectGuest(lForm, i);
                    Get<Button>(lForm, "GuestRemoveButton").PerformClick();
                }
            });

            Assert.Equal(new[] { "Semper: Can not delete main guest !", Confirm, "Retained credit or closed transactions: Transaction 1 is closed and posted.",
                Confirm, "Transactions invoiced: The guest has invoiced transactions on this reservation.\nCancel the invoice before removing the guest." }, lMessages);
            Assert.Equal(3, mServer.Reservations.Single().Contacts.Count);
            // Every removal was refused, so nothing is logged and no transaction is cancelled.
            Assert.Empty(mServer.Activities);
            Assert.DoesNotContain(mServer.Transactions, t => t.IsCancelled);
        }

        [Fact]
        public void MovingAGuestPutsThemAndTheirTransactionsOnTheChosenReservationOfTheGroup()
        {
            SdlContact lAnn = Guest("Ann", "Smith"), lBob = Guest("Bob", "Jones"), lCarl = Guest("Carl", "Brown");
            SdhReservation lMaster = Reservation(10, lAnn, lBob);
            // Reservation 10 heads group 10 and reservation 11 belongs to it, so the move dialog
            // can offer 11. The guest being moved is also the payment contact.
            lMaster.GroupReservationFolio = 10;
            lMaster.PaymentContactID = lBob.ContactID;
            Reservation(11, lCarl).GroupReservationFolio = 10;
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 1, ReservationID = 10, ContactID = lBob.ContactID, Amount = 30 });
            SuhReserSkin1 lForm = Open(10);
            SelectGuest(lForm, 1);

            // The second argument drives the move dialog: it picks the first listed reservation
            // and confirms.
            List<string> lMessages = Answering(() => Get<Button>(lForm, "GuestMoveButton").PerformClick(), d =>
            {
                Get<ListBox>(d, "ReservationsListBox").SelectedIndex = 0;
                Get<Button>(d, "OKButton").PerformClick();
            });

            Assert.Empty(lMessages);
            SdhReservation lTarget = mServer.Reservations.Single(r => r.ReservationID == 11);
            // The moved guest is added after the existing guest, and the payment contact moves
            // with them; the source's payment contact is reset to 0.
            Assert.Equal(new[] { "Carl", "Bob" }, lTarget.Contacts.Select(c => c.Firstname));
            Assert.Equal(lBob.ContactID, lTarget.PaymentContactID);
            SdhReservation lSource = mServer.Reservations.Single(r => r.ReservationID == 10);
            Assert.Equal(new object[] { "Ann", 0 }, new object[] { lSource.Contacts.Single().Firstname, lSource.PaymentContactID });
            // The guest's transaction is moved to 11 and records 10 as its original reservation.
            Assert.Equal(new[] { 11, 10 }, new[] { mServer.Transactions[0].ReservationID, mServer.Transactions[0].OriginalReservationID });
            Assert.Single((DataView)Get<DataGrid>(lForm, "GuestsDataGrid").DataSource);
        }

        [Fact]
        public void CancellingAMoveKeepsTheGuestOnTheReservation()
        {
            Reservation(210, Guest("Uma", "Stone"), Guest("Max", "Hill"));
            SuhReserSkin1 lForm = Open(210);
            SelectGuest(lForm, 1);

            // No dialog callback is given, so the move dialog is not confirmed; the form's OK is
            // then clicked and both guests are still there.
            Answering(() =>
            {
                Get<Button>(lForm, "GuestMoveButton").PerformClick();
                Get<Button>(lForm, "OKButton").PerformClick();
            });

            Assert.Equal(new[] { "Uma", "Max" }, mServer.Reservations.Single().Contacts.Select(c => c.Firstname));
        }

        [Fact]
        public void MoveIsRefusedForTheMainGuestAndForGuestsWithInvoicedTransactionsOrNightCharges()
        {
            SdlContact lAnn = Guest("Ann", "Smith"), lBob = Guest("Bob", "Jones"), lCarl = Guest("Carl", "Brown");
            Reservation(10, lAnn, lBob, lCarl).GroupReservationFolio = 10;
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 1, ReservationID = 10, ContactID = lBob.ContactID, InvoiceID = 4 });
            // An accommodation charge for the third guest blocks moving them.
            mServer.Transactions.Add(new SdhTransaction { TransactionID = 2, ReservationID = 10, ContactID = lCarl.ContactID, IsAccommodation = true, DateEffective = new DateTime(2024, 3, 5) });
            SuhReserSkin1 lForm = Open(10);

            List<string> lMessages = Answering(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    SelectGuest(lForm, i);
                    Get<Button>(lForm, "GuestMoveButton").PerformClick();
                }
            });

            // Move refusals come without a confirmation prompt, unlike removals.
            Assert.Equal(new[] { "Semper: Can not move main guest !", "Transactions invoiced: Can not move guest with invoiced transactions !",
                "Semper: Can not move guest with accommodation charges!" }, lMessages);
            Assert.Equal(3, ((DataView)Get<DataGrid>(lForm, "GuestsDataGrid").DataSource).Count);
        }
    }
}
