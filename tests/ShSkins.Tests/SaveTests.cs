/*
 * Tests how SuhReserSkin1 saves, closes, cancels and locks reservations. Each test seeds venue
 * options, lookups, rates and reservations on mServer, opens the form, edits its controls and
 * clicks a button inside Answering. It then checks the stored reservation and contacts, the
 * generated transactions, the activity log, availability and channel reports, and the callbacks
 * passed to Open. Messages are compared as "title: text" in the order they appeared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SdlBase;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;
using SuReports;
using SulUtils;
using Xunit;
using static Suite.Tests.Dialogs;

namespace ShSkins.Tests
{
    public class SaveTests : Ui
    {
        [Fact]
        public void SavingCopiesTheFormToTheReservationForcesTaxesChargesTheStayAndTellsTheChannels()
        {
            // ForceTaxSelection makes saving ask for taxes when none are stored, and
            // AutomateWhenSaving makes saving create the stay's charges.
            mServer.ActiveVenue.ForceTaxSelection = true;
            mServer.ActiveVenue.AutomateTransactions = AutomateTransConsts.AutomateWhenSaving;
            mServer.Lookups["Taxes"] = new SdlLookup { list = { new SdlLookupElement { ID = 1, name = "VAT" } } };
            mServer.Lookups["ReservationTypes"] = new SdlLookup { list = { new SdlLookupElement { ID = 2, name = "Leisure" } } };
            // A monthly rate for product 1 under rate name 1, so the nights of this stay can be
            // priced.
            mServer.MonthRates.Add(new SemperServiceClient.ProductMonthRate { ProductID = 1, RateNameID = 1, MonthVal = 3, YearVal = 2024, Unit = 100 });
            SdlContact lBob = Guest("Bob", "Jones");
            lBob.EmailAddress = "bob@old.test";
            SdhReservation lRes = Reservation(1, Guest("Ann", "Smith"));
            lRes.PaymentContactID = lBob.ContactID;
            lRes.Remarks = "VIP";
            lRes.BookingComReservationID = "BDC-9";
            SuhReserSkin1 lForm = Open(1);
            // Moves the departure one night later; the old departure is sent on in the channel
            // report.
            Get<DateTimePicker>(lForm, "DepartDatePicker").Value = new DateTime(2024, 3, 8);
            Get<TextBox>(lForm, "AdultsTextBox").Text = "2";
            Get<TextBox>(lForm, "RemarksTextBox").Text = "VIP, late";
            Get<ComboBox>(lForm, "ResTypeComboBox").SelectedIndex = 0;
            Get<SulEmailAddress>(lForm, "PaySulEmailAddress").EmailAddress = "bob@new.test";

            // The callback ticks the first tax in the dialog and confirms, which stores tax ID 1
            // for reservation 1.
            List<string> lMessages = Answering(() => Get<Button>(lForm, "SaveButton").PerformClick(), d =>
            {
                Get<CheckedListBox>(d, "TaxesListBox").SetItemChecked(0, true);
                Get<Button>(d, "OKButton").PerformClick();
            });

            Assert.Equal(new[] { "Semper: No taxes are saved for this reservation. Please choose its taxes." }, lMessages);
            lRes = mServer.Reservations.Single();
            // Adults is stored as a short, so the expected value is cast to match.
            Assert.Equal(new object[] { new DateTime(2024, 3, 8), (short)2, "VIP, late", 2 }, new object[] { lRes.DateDeparture.Date, lRes.Adults, lRes.Remarks, lRes.ResTypeID });
            Assert.Equal("bob@new.test", mServer.Contacts.Single(c => c.ContactID == lBob.ContactID).EmailAddress);
            Assert.Equal(new[] { 1 }, mServer.ReservationTaxIDs[1]);
            // Every generated charge is on reservation 1 with 0 as its original reservation.
            Assert.Equal(new[] { "1 0" }, mServer.Transactions.Select(t => t.ReservationID + " " + t.OriginalReservationID).Distinct());
            // The log entries come out in this order, and the remarks entry keeps its double
            // spaces.
            Assert.Equal(new[] { "User changed reservation remarks from 'VIP'  to  'VIP, late'", "User changed departure date from 07 March 2024 to 08 March 2024",
                "Reservation adults changed from 1 to 2" }, mServer.Activities.Select(a => a.Text));
            // Saving queues one availability update for reservation 1.
            Assert.Equal(1, mServer.SRSAvailabilities.Single().ReservationID);
            BookingComClient.Report lReport = BookingComClient.Reports.Single();
            // Because the reservation has a channel ID, a modify report is sent carrying the
            // departure from before the change.
            Assert.Equal(new object[] { BookingComReportType.ModifyReservation, "BDC-9", new DateTime(2024, 3, 7) }, new object[] { lReport.ReportType, lReport.BookingComReservationID, lReport.PreviousDeparture });
            // After the save, the folio number is shown and the OK and cancel-reservation buttons
            // are enabled.
            Assert.Equal(new object[] { "1", true, true }, new object[] { Get<TextBox>(lForm, "FolioNoTextBox").Text, Get<Button>(lForm, "OKButton").Enabled, Get<Button>(lForm, "CancelResButton").Enabled });
        }

        [Fact]
        public void AChargeMasterFolioChargesItsGroupToItselfAndListsNightsWithoutARate()
        {
            mServer.ActiveVenue.AutomateTransactions = AutomateTransConsts.AutomateWhenSaving;
            mServer.Products.Add(new SdhProduct { ProductID = 1, Name = "Room 1", Description = "Sea view" });
            // Both group members are flagged ChargeMaster and leave after one night. With no rate
            // defined, the message lists that night once per reservation.
            foreach (SdhReservation lRes in new[] { Reservation(10, Guest("Ann", "Smith")), Reservation(11, Guest("Bob", "Jones")) })
            {
                lRes.GroupReservationFolio = 10;
                lRes.ChargeMaster = true;
                lRes.DateDeparture = new DateTime(2024, 3, 6);
            }
            SuhReserSkin1 lForm = Open(10);

            List<string> lMessages = Answering(() => Get<Button>(lForm, "SaveButton").PerformClick());

            Assert.Equal(new[] { "Rates: No rate has been defined for the following:\n\n05 March 2024 - Room 1 - Sea view\n05 March 2024 - Room 1 - Sea view" }, lMessages);
            // Zero-amount charges for both stays go onto folio 10; the one for 11 records 11 as
            // its original reservation.
            Assert.Equal(new[] { "10 0 0", "10 11 0" }, mServer.Transactions.Select(t => t.ReservationID + " " + t.OriginalReservationID + " " + t.Amount));
        }

        [Fact]
        public void OKSavesAndClosesWithoutLoggingRemarksChangedOnlyInCaseOrLineBreaks()
        {
            Reservation(1, Guest("Ann", "Smith")).Remarks = "VIP\r\n";
            List<string> lCalls = new List<string>();
            // Open takes a callback that receives a name and one that takes no arguments; OK calls
            // only the second.
            SuhReserSkin1 lForm = Open(1, n => lCalls.Add(n), () => lCalls.Add("debtors"));
            // The remarks differ only in letter case, so no change is logged.
            Get<TextBox>(lForm, "RemarksTextBox").Text = "vip\r\n";

            Answering(() => Get<Button>(lForm, "OKButton").PerformClick());

            Assert.StartsWith("vip", mServer.Reservations.Single().Remarks);
            Assert.Empty(mServer.Activities);
            Assert.Equal(new[] { "debtors" }, lCalls);
            Assert.True(lForm.IsDisposed);
        }

        [Fact]
        public void CancelCallsBothCallbacksClosesAndReleasesTheReservationWithoutSaving()
        {
            Reservation(3, Guest("Ann", "Smith")).Remarks = "VIP";
            List<string> lCalls = new List<string>();
            SuhReserSkin1 lForm = Open(3, n => lCalls.Add(n), () => lCalls.Add("debtors"));
            // Opening the form registers the reservation as open by user 7.
            Assert.Equal(new[] { 7 }, mServer.OpenReservations.Select(o => o.UserID));

            List<string> lMessages = Answering(() =>
            {
                Get<Button>(lForm, "SaveButton").PerformClick();
                Get<TextBox>(lForm, "RemarksTextBox").Text = "Changed";
                Get<DateTimePicker>(lForm, "DepartDatePicker").Value = new DateTime(2024, 3, 5);
                // This save is refused because the new departure is not after the arrival, and
                // nothing changes in storage.
                Get<Button>(lForm, "SaveButton").PerformClick();
                Get<Button>(lForm, "CancelResButton").PerformClick();
            });
            Dispose();

            Assert.Equal(new[] { "Semper: The departure date must be after the arrival date." }, lMessages);
            // Cancel calls the debtors callback first and then the named callback with Calendar.
            Assert.Equal(new[] { "debtors", "Calendar" }, lCalls);
            Assert.True(lForm.IsDisposed);
            // Closing through cancel releases the open-reservation entry added when the form
            // opened.
            Assert.Empty(mServer.OpenReservations);
            SdhReservation lStored = mServer.Reservations.Single();
            Assert.Equal(new object[] { "VIP", new DateTime(2024, 3, 7) }, new object[] { lStored.Remarks, lStored.DateDeparture });
            Assert.Empty(mServer.Activities);
        }

        [Fact]
        public void InactiveNoShowLockedOrUnauthorisedReservationsAreShownReadOnly()
        {
            SdlContact lAnn = Guest("Ann", "Smith");
            Reservation(21, lAnn).IsActive = false;
            SdhReservation lNoShow = Reservation(22, lAnn);
            lNoShow.NoShow = true;
            lNoShow.ReservationStatusID = (int)Constants.Statuses.ResNoShow;
            Reservation(23, lAnn).CRSLocked = true;
            Reservation(24, lAnn);

            List<string> lStates = new List<string>();
            for (int lID = 21; lID <= 24; lID++)
            {
                if (lID == 24)
                {
                    // Clearing the options of user 7 makes reservation 24 open read-only like the
                    // others, as its state below shows.
                    mServer.UserOptions[7].Clear();
                }
                SuhReserSkin1 lForm = Open(lID);
                lStates.Add(string.Join(" ", Get<Button>(lForm, "SaveButton").Enabled, Get<TextBox>(lForm, "AdultsTextBox").Enabled, Get<TextBox>(lForm, "RemarksTextBox").Enabled,
                    Get<Button>(lForm, "Deletebutton").Enabled, Get<SulReservationStatus>(lForm, "SulReservationStatus").ComboBoxEnabled, Get<Button>(lForm, "buttonUnlock").Visible));
                lForm.Close();
            }

            // Each state lists Save, Adults, Remarks, Delete, status combo and Unlock visibility.
            // Remarks stays editable every time, the no-show still allows delete and a status
            // change, and only the locked reservation shows Unlock.
            Assert.Equal(new[] { "False False True False False False", "False False True True True False", "False False True False False True", "False False True False False False" }, lStates);
        }

        [Fact]
        public void AnActivitiesVenueMovesThePaxIntoTheStayControlsAndBooksOneDay()
        {
            // An Activities venue hides the departure picker, moves the pax controls into the stay
            // area and renames the room label; saving then sets the departure one day after the
            // arrival.
            mServer.ActiveVenue.VenueType = "Activities";
            Reservation(1, Guest("Ann", "Smith"));
            SuhReserSkin1 lForm = Open(1);

            Assert.False(Get<DateTimePicker>(lForm, "DepartDatePicker").Visible);
            Assert.Equal(new[] { new System.Drawing.Point(100, 96), new System.Drawing.Point(185, 116) }, new[] { Get<TextBox>(lForm, "AdultsTextBox").Location, Get<Label>(lForm, "Child3Label").Location });
            Assert.Equal("Slot :", Get<Label>(lForm, "RoomDetailLabel").Text);
            Answering(() => Get<Button>(lForm, "SaveButton").PerformClick());
            Assert.Equal(new DateTime(2024, 3, 6), mServer.Reservations.Single().DateDeparture);
        }
    }
}
