/*
 * Handles the reservation form's guest removal and moving, saving, closing and the enabled state
 * of its controls, all working on the shared reservation object mRes. Button handlers first run
 * server-side checks on a guest's transactions, then change mRes and persist it through saveRes.
 * saveRes copies the form fields into mRes, validates, saves, may generate charges, and writes
 * activity log entries against baselines that it also updates. enableControls first enables every
 * control and then disables groups of them by reservation state. Several handlers therefore call
 * saveRes and then enableControls, so that state gained on the first save unlocks more of the
 * form.
 */
using SulUtils;
using SdlBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SuhCalendar;
using SharedUtils;
using Elegant.Ui;
using System.Threading;
using SuReports;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;
using SdlBase.SemperWCF.Structs;
namespace ShSkins
{
    public partial class SuhReserSkin1 : FormTemplate
    {
        #region Methods

        /// <summary>
        /// Strips a contact's "DisplayName Comment" entry out of the remarks text and writes the
        /// result back through getRemarks. For pContactID of 0 or less it returns without touching
        /// the text box. It looks the contact up in mRes.Contacts, so it must run while the contact
        /// is still on the reservation. Example: "Smith J Vegan\r\nDoe A Late", with Smith's
        /// comment "Vegan", becomes "\r\nDoe A Late" after the Replace and then "Doe A Late" after
        /// the leading trim.
        /// </summary>
        void removeRemarks(int pContactID)
        {
            if (pContactID > 0)
            {
                string remarks = RemarksTextBox.Text;
                // Every contact entry is checked, so several entries with the same ContactID each
                // have their text removed.
                for (int i = 0; i < mRes.Contacts.Count; ++i)
                {
                    // The gate only needs the display name to appear, but the Replace below needs
                    // name, one space and the stored comment in exact order. If the comment was
                    // edited in the text box, nothing is removed.
                    if (mRes.Contacts[i].ContactID == pContactID && remarks.Contains(SdlCache.DisplayName(mRes.Contacts[i])))
                    {
                        // A contact with a blank comment leaves the remarks unchanged.
                        if (mRes.Contacts[i].Comment.Trim().Length > 0)
                        {
                            remarks = remarks.Replace((SdlCache.DisplayName(mRes.Contacts[i]) + " " + mRes.Contacts[i].Comment), string.Empty);
                            // Each trim removes two characters, on the assumption that a line
                            // break is the pair "\r\n", except a lone "\n" at the start, which
                            // removes one. Removing the entry can leave a line break at the start
                            // or end of the text.
                            if (remarks.StartsWith("\r"))
                                remarks = remarks.Substring(2);
                            if (remarks.StartsWith("\n"))
                                remarks = remarks.Substring(1);
                            if (remarks.EndsWith("\n"))
                                remarks = remarks.Substring(0, remarks.Length - 2);
                            if (remarks.EndsWith("\r"))
                                remarks = remarks.Substring(0, remarks.Length - 2);
                        }
                    }
                }
                // getRemarks runs even when no entry was removed, so the box is always rebuilt
                // from the trimmed text.
                RemarksTextBox.Text = getRemarks(remarks);
            }
        }
        #endregion Methods

        #region Properties

        #endregion Properties
        /// <summary>
        /// Removes the selected guest after the main guest is refused, the user confirms and the
        /// transaction checks pass. The guest is dropped from mRes, the grid is reloaded and the
        /// reservation is saved. Transactions are cancelled and the activity logged only when that
        /// save succeeds.
        /// </summary>
        private void GuestRemoveButton_Click(object sender, EventArgs e)
        {
            if (mGuestsDataTable.Rows.Count <= 0) return;
            // Syncs the grid selection before CurrentCell is read below and before
            // getSelectedContact runs.
            setGridSelected();
            // Column 0 holds the main-guest flag as a string; a cell reading "True" marks the main
            // guest, who may not be removed.
            if (GuestsDataGrid[GuestsDataGrid.CurrentCell.RowNumber, 0].ToString() == "True")
            {
                MessageBox.Show(this, "Can not delete main guest !", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            if (MessageBox.Show(this, SdlResources.getValue("strRemoveGuest"), SdlResources.getValue("strHRemoveGuest"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // A result of 0 or less means no contact was resolved, and the click then does
                // nothing more.
                int pCont = getSelectedContact();
                if (pCont > 0)
                {
                    // Check if Retain same credit card transactions and their reference transactions are invoiced/posted
                    ResponseStruct pResponseStruct = SdlDB.DBServer.RetainCreditExistsOrClosedAndPostedTransaction(mRes.ReservationID, pCont);
                    // A true Result blocks removal outright, and the server's MessageText is shown
                    // as the reason.
                    if (pResponseStruct.Result)
                    {
                        MessageBox.Show(this, pResponseStruct.MessageText, SdlResources.getValue("strTransRetCredOrClosedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                    // An invoiced transaction for this contact also blocks removal. The -1 is
                    // passed as given in the call.
                    if (SdlDB.DBServer.TransactionInvoicedOnBillAccount(mRes.ReservationID, -1, pCont))
                    {
                        MessageBox.Show(this, SdlResources.getValue("strTransactionP1") + "\n" + SdlResources.getValue("strTransactionP2"), SdlResources.getValue("strTransInvoiced"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                    // Existing transactions do not block removal; the user only gets a second
                    // confirmation, and No aborts.
                    if (SdlDB.DBServer.CheckTransactionsExist(mRes.ReservationID, -1, pCont))
                    {
                        if (MessageBox.Show(this, SdlResources.getValue("strTransPresent") + "\n" + SdlResources.getValue("strDelAccWillRev") + "\n" + SdlResources.getValue("strSureDel"), SdlResources.getValue("strTransactions"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }
                    // Edits to the other guests are written into mRes first, so loadContacts does
                    // not lose them after the removal.
                    saveChangedContacts();
                    // This must come before RemoveContactFromReservation, because removeRemarks
                    // finds the contact's name and comment in mRes.Contacts.
                    removeRemarks(pCont);
                    SdlCache.RemoveContactFromReservation(ref mRes, pCont);
                    loadContacts();
                    // If saveRes fails, the guest is already gone from mRes and the grid but stays
                    // on the server, and his transactions are not cancelled.
                    if (saveRes())
                    {
                        SdlDB.DBServer.CancelContactTransactions(mRes.ReservationID, pCont, SdlCache.ActiveUserID);
                        SdlDB.DBServer.AddActivity("User deleted guest " + SdlDB.DBServer.GetContactNameSurname(pCont) + " from reservation", ActivityCategory.Reservations, mRes.ReservationID, SdlCache.ActiveUserID);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selected guest to another reservation through the SuhGroupResers dialog. The
        /// main guest is refused, and so is a guest whose transactions are retained or closed,
        /// invoiced, or include accommodation charges. Unlike removal, there is no confirmation
        /// prompt and no transaction cancellation here.
        /// </summary>
        private void GuestMoveButton_Click(object sender, EventArgs e)
        {
            if (mGuestsDataTable.Rows.Count <= 0) return;
            setGridSelected();
            int pCont = getSelectedContact();
            if (pCont > 0)
            {
                if (GuestsDataGrid[GuestsDataGrid.CurrentCell.RowNumber, 0].ToString() == "True")
                {
                    MessageBox.Show(this, "Can not move main guest !", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                ResponseStruct pResponseStruct = SdlDB.DBServer.RetainCreditExistsOrClosedAndPostedTransaction(mRes.ReservationID, pCont);
                if (pResponseStruct.Result)
                {
                    MessageBox.Show(this, pResponseStruct.MessageText, SdlResources.getValue("strTransRetCredOrClosedTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                if (SdlDB.DBServer.TransactionInvoicedOnBillAccount(mRes.ReservationID, -1, pCont))
                {
                    MessageBox.Show(this, "Can not move guest with invoiced transactions !", SdlResources.getValue("strTransInvoiced"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // Any accommodation charge for the contact blocks the move. The date argument
                // passed is the smallest SqlDateTime value.
                if (SdlDB.DBServer.AccommodationChargeExist3(mRes.ReservationID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, false, pCont))
                {
                    MessageBox.Show(this, "Can not move guest with accommodation charges!", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // Cursor.Current is set only for the duration of this handler and is restored
                // after the grid reloads.
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                saveChangedContacts();
                // The dialog receives the contact, the current mRes and column 1 of the selected
                // row read as a bool.
                SuhGroupResers pGroupR = new SuhGroupResers(pCont, mRes, GuestsDataGrid[GuestsDataGrid.CurrentCell.RowNumber, 1].ToString() == "True");
                // The contact is removed locally only when the dialog moved him (OK), which saved
                // both reservations; a cancelled move leaves him. No saveRes call follows here.
                if (pGroupR.ShowDialog(this) == DialogResult.OK)
                    SdlCache.RemoveContactFromReservation(ref mRes, pCont);
                // The grid reloads whether or not the move happened, so it reflects mRes either
                // way.
                loadContacts();
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Runs the closing work on a background thread, so the form closes without waiting on the
        /// server calls. IsBackground keeps the thread from holding the process open. The lambda
        /// reads mRes when the thread runs, not when it is created.
        /// </summary>
        private void SuhReserSkin1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            new Thread(() =>
            {
                // A reservation whose status is ResNoShow is not added to the recent folios list.
                // RemoveReservation below is called for every status.
                if (mRes.ReservationStatusID != (int)Constants.Statuses.ResNoShow)
                {
                    SdlCache.AddRecentFolio(mRes.ReservationID);
                }
                SdlDB.DBServer.RemoveReservation(mRes.ReservationID, SdlCache.ActiveUserID);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the form without saving. Queued activity log entries are discarded so a later
        /// save cannot write them.
        /// </summary>
        private void CancelResButton_Click(object sender, EventArgs e)
        {
            mActivityLogs.Clear();
            // Close runs with RepaintCalendar set to false, so anything that reads the flag during
            // closing sees false. The flag is set back to true after Close returns.
            SdlDB.RepaintCalendar = false;
            if (resDebtorsRefreshFunc != null)
            {
                resDebtorsRefreshFunc();
            }
            if (refreshFunc != null)
            {
                // Only Cancel calls refreshFunc; OKButton_Click calls resDebtorsRefreshFunc alone.
                refreshFunc(mFormName);
            }
            Close();
            SdlDB.RepaintCalendar = true;
        }

        /// <summary>
        /// Sets Enabled on the descendants of control, depth first. Only exact GroupBox, TabControl
        /// and TabPage types keep their own state while their children are still visited. The named
        /// controls below keep their current state, and the continue also skips their children.
        /// Frame and caption controls from ignoreElegantUIControls keep their state, but their
        /// children are visited.
        /// </summary>
        private void recursiveDeactivateControls(Control control, bool enabled)
        {
            foreach (Control child in control.Controls)
            {
                // These are exact type comparisons, so a subclass of GroupBox or TabPage is
                // toggled like any other control.
                if (child.GetType() != typeof(GroupBox) &&
                    child.GetType() != typeof(TabControl) &&
                    child.GetType() != typeof(TabPage))
                {
                    // Because these names are skipped, enableControls' full enable never touches
                    // them. Any of them disabled directly elsewhere, such as
                    // ComboBoxIntTourOperator and buttonNewTourOp in the group branch, stays
                    // disabled until code sets it again by name.
                    if (child.Name == "MarketLabel" ||
                        child.Name == "ResTypeComboBox" ||
                        child.Name == "label2" ||
                        child.Name == "ResReasonComboBox" ||
                        child.Name == "RefferalLabel" ||
                        child.Name == "RefferalComboBox" ||
                        child.Name == "VoucherLabel" ||
                        child.Name == "VoucherTextBox" ||
                        child.Name == "label8" ||
                        child.Name == "ComboBoxIntTourOperator" ||
                        child.Name == "buttonNewTourOp" ||
                        child.Name == "UserCatLabel" ||
                        child.Name == "MarketComboBox" ||
                        child.Name == "User1Label" ||
                        child.Name == "User1TextBox" ||
                        child.Name == "User2Label" ||
                        child.Name == "ReservationText3ComboBox" ||
                        child.Name == "User3Label" ||
                        child.Name == "User3TextBox" ||
                        child.Name == "FolioNoTextBox")
                    {
                        continue;
                    }
                    if (!ignoreElegantUIControls(child))
                    {
                        child.Enabled = enabled;
                    }
                }

                if (child.Controls.Count > 0)
                {
                    recursiveDeactivateControls(child, enabled);
                }
            }
        }

        /// <summary>
        /// Returns true for seven exact types: the form frame, its caption, its caption button
        /// strip, the caption's close, maximize and minimize buttons, and DataGridTextBox. Derived
        /// types are not matched and return false.
        /// </summary>
        private bool ignoreElegantUIControls(Control control)
        {
            bool ret = false;

            if (control.GetType() == typeof(FormFrame))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(FormFrameCaption))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(FormFrameCaptionButtonStrip))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(FormFrameCaptionCloseButton))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(FormFrameCaptionMaximizeButton))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(FormFrameCaptionMinimizeButton))
            {
                ret = true;
            }
            else if (control.GetType() == typeof(DataGridTextBox))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Sets which controls can be used for the current reservation state. It enables everything
        /// first, so that state left from an earlier call is cleared, and then disables in order. A
        /// later assignment wins, so the block of view buttons set near the end stays usable even
        /// after a "disable all" branch above.
        /// </summary>
        private void enableControls()
        {
            // saveRes hides this button while saving, and every call here restores it from the CRS
            // lock state.
            buttonUnlock.Visible = SdlCache.IsLockedByCRS(mRes);

            // Activate all controls.
            recursiveDeactivateControls(this, true);

            //if resvervation is not active disable all controls
            if (mRes.IsActive && mMaySave)
            {
                // A no-show reservation disables everything, then re-enables only delete, the
                // activity log and the status combo, so the user can still change its status.
                if (mRes.NoShow)
                {
                    recursiveDeactivateControls(this, false);
                    Deletebutton.Enabled = buttonActivityLog.Enabled = SulReservationStatus.ComboBoxEnabled = true;
                }
                else
                {
                    // A reservation with no ID yet has never been saved, so delete, no-move and
                    // reservation tax stay off until the first save assigns one.
                    bool resValid = mRes.ReservationID > 0;
                    Deletebutton.Enabled = resValid;
                    NoMoveCheckBox.Enabled = resValid;
                    buttonAddReservationTax.Enabled = resValid;

                    MoveButton.Enabled = !NoMoveCheckBox.Checked && resValid;

                    // For a departed or waiting-departure reservation the form becomes read-only.
                    // The status combo is left to the ReservationsChange permission, OK stays
                    // usable, and the booked-by email is enabled only when it already holds an
                    // address.
                    if (mRes.ReservationStatusID == (int)Constants.Statuses.ResDeparted ||
                        mRes.ReservationStatusID == (int)Constants.Statuses.ResWaitDeparture)
                    {
                        recursiveDeactivateControls(this, false);
                        mGuestsDataView.AllowNew = false;
                        SulReservationStatus.ComboBoxEnabled = SdlCache.MayExecuteOption(ReplicateOptions.ReservationsChange, false);
                        OKButton.Enabled = true;
                        if (BookedSulEmailAddress.EmailAddress != "")
                        {
                            BookedSulEmailAddress.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                // An inactive reservation, or one the user may not save, is fully read-only and
                // allows no new guest rows.
                recursiveDeactivateControls(this, false);
                mGuestsDataView.AllowNew = false;
            }

            // Lock view if child of group folio.
            if (mRes.GroupReservationFolio > 0)
            {
                // A reservation in a group folio cannot change dates, pax counts, booked-by or
                // pay-by links, or the tour operator from here.
                ArrivalDatePicker.Enabled = DepartDatePicker.Enabled = NightsTextBox.Enabled = AdultsTextBox.Enabled = Child1TextBox.Enabled = Child2TextBox.Enabled = Child3TextBox.Enabled = BookByChangeButton.Enabled = BookByAddButton.Enabled = buttonNewTourOp.Enabled = PayByChangeButton.Enabled = BookByContactChangeButton.Enabled = BookByContactAddButton.Enabled = ComboBoxIntTourOperator.Enabled = PayByContactChangeButton.Enabled = false;
                if (mRes.ChargeMaster)
                {
                    // Only a charge-master group member also loses rate changes.
                    RateChangeButton.Enabled = false;
                    CustomRateButton.Enabled = false;
                }

            }

            // More-detail buttons follow mMaySave alone, while the buttons on the following line
            // are forced on for every state.
            GuestInfoButton.Enabled = GuestSurveyButton.Enabled = PayByMoreButton.Enabled = BookByMoreButton.Enabled = BookByContactMoreButton.Enabled = PayByContactMoreButton.Enabled = mMaySave;
            PaySulEmailAddress.ShowSendButt = BookedSulEmailAddress.ShowSendButt =
            RemarksTextBox.Enabled = GuestSMSButton.Enabled = GuestProfileButton.Enabled =
            GuestEmailButton.Enabled = GuestsDataGrid.Enabled = RemSizeButton.Enabled =
            GuestSizeButton.Enabled = CancelResButton.Enabled = true;

            buttonActivityLog.Enabled = mRes.ReservationID > 0;
            buttonDocs.Enabled = mRes.ReservationID > 0;
            AttachmentsButton.Enabled = mRes.ReservationID > 0;
            TransactionButton.Enabled = true;
            // This queries the server on every call to decide whether the special-text button is
            // shown.
            buttonSpecial.Visible = (SdlDB.DBServer.GetSpecialText(mRes.OtherAccID) != "");

            RoomingListButton.Enabled = GroupButton.Enabled = GroupTransButton.Enabled =
            mRes.GroupReservationFolio > 0 && mRes.IsActive;

            // Activities venues have no stay length, so the departure, time and nights fields are
            // hidden. The adult and child fields are moved into a two-column grid, with adults and
            // child1 at x=5/100 and child2 and child3 at x=185/265, on rows y=96 and y=116.
            if (SdlCache.ActiveVenueVenueType == "Activities")
            {
                DepartDatePicker.Visible = DepartureDateLabel.Visible = EtaLabel.Visible = EtaTimePicker.Visible =
                EtdLabel.Visible = EtdTimePicker.Visible = NightsLabel.Visible = NightsTextBox.Visible = false;

                AdultsLabel.Location = new Point(5, 96);
                AdultsTextBox.Location = new Point(100, 96);
                Child1Label.Location = new Point(5, 116);
                Child1TextBox.Location = new Point(100, 116);
                Child2Label.Location = new Point(185, 96);
                Child2TextBox.Location = new Point(265, 96);
                Child3Label.Location = new Point(185, 116);
                Child3TextBox.Location = new Point(265, 116);

                RoomDetailLabel.Text = "Slot :";
            }

            CopyResButton.Enabled = true;
            // Only a reservation whose Is24Hours is true can use the move-reservation button.
            moveResButton.Enabled = mRes.Is24Hours;
        }
        /// <summary>
        /// Saves without closing. After success the form text and folio number are refreshed from
        /// mRes, and enableControls runs again so buttons that need a saved ID turn on.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (saveRes())
            {
                doText();
                FolioNoTextBox.Text = mRes.ReservationID.ToString();
                enableControls();
            }
        }

        /// <summary>
        /// Closes only after a successful save. Because saveRes returns true when mMaySave is
        /// false, a read-only form closes without saving.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            if (saveRes())
            {
                SdlDB.RepaintCalendar = false;
                if (resDebtorsRefreshFunc != null)
                {
                    resDebtorsRefreshFunc();
                }
                Close();
                SdlDB.RepaintCalendar = true;
            }
        }
        /// <summary>
        /// Copies the form into mRes, checks it, saves it and then records what changed. It returns
        /// true when the reservation was saved, when it is inactive, or when the user may not save.
        /// It returns false when doAllChecks fails, when the save fails, or when the user closes
        /// the tax dialog without Yes. Baselines such as mOriginalArrivalDate are updated here, so
        /// each save logs only the changes since the previous one.
        /// </summary>
        private bool saveRes()
        {
            if (!mMaySave)
                return true;

            bool retVal = false;

            // Stays at MinValue unless the departure date changed, and is passed to
            // reportToBookingCom at the end.
            DateTime pPrevDepDate = DateTime.MinValue;

            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            buttonUnlock.Visible = false;

            // These are turned back on near the end; on the early tax return, enableControls
            // re-enables them instead.
            OKButton.Enabled = false;
            CancelResButton.Enabled = false;

            mRes.DateArrival = ArrivalDatePicker.Value;

            if (SdlCache.ActiveVenueVenueType == "Activities")
            {
                // Activities bookings always last one day: an arrival on the 10th gives a
                // departure on the 11th.
                mRes.DateDeparture = mRes.DateArrival.AddDays(1);
            }
            else
            {
                mRes.DateDeparture = DepartDatePicker.Value;
            }

            mRes.ETA = mRes.StartTime = EtaTimePicker.Text;
            mRes.ETD = mRes.EndTime = EtdTimePicker.Text;
            mRes.Remarks = RemarksTextBox.Text;

            mRes.UserText1 = User1TextBox.Text;
            mRes.UserText3 = User3TextBox.Text;

            // Date changes are logged only for a reservation that already has an ID; a new one has
            // nothing to compare against.
            if (mRes.ReservationID > 0)
            {
                if (mRes.DateArrival.Date != mOriginalArrivalDate.Date)
                {
                    mActivityLogs.Add("User changed arrival date from " + mOriginalArrivalDate.ToString("dd MMMM yyyy") + " to " + mRes.DateArrival.ToString("dd MMMM yyyy"));
                }
                if (mRes.DateDeparture.Date != mOriginalDepartDate.Date)
                {
                    // In Activities venues the departure date follows the arrival date, so no
                    // separate log line is written, but the baseline below still moves.
                    if (SdlCache.ActiveVenueVenueType != "Activities")
                    {
                        mActivityLogs.Add("User changed departure date from " + mOriginalDepartDate.ToString("dd MMMM yyyy") + " to " + mRes.DateDeparture.ToString("dd MMMM yyyy"));
                    }
                    pPrevDepDate = mOriginalDepartDate;
                    // The departure baseline moves here, before the save result is known, while
                    // the arrival baseline moves at the end of the method.
                    mOriginalDepartDate = mRes.DateDeparture;
                }
            }

            saveChangedContacts();
            if (mRes.IsActive)
            {
                // When the checks fail, retVal stays false and nothing further is saved.
                if (doAllChecks())
                {
                    // A combo with no selection leaves the matching ID on mRes unchanged.
                    if (ResponseUserComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)ResponseUserComboBox.SelectedItem;
                        mRes.ResponsibleUserID = pCb.mID;
                    }
                    if (ComboBoxIntTourOperator.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)ComboBoxIntTourOperator.SelectedItem;
                        mRes.IntTourOperatorID = pCb.mID;
                    }
                    if (ResTypeComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)ResTypeComboBox.SelectedItem;
                        mRes.ResTypeID = pCb.mID;
                    }
                    if (ResReasonComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)ResReasonComboBox.SelectedItem;
                        mRes.ResReasonID = pCb.mID;
                    }
                    if (MarketComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)MarketComboBox.SelectedItem;
                        mRes.MarketCatID = pCb.mID;
                    }
                    if (ReservationText3ComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)ReservationText3ComboBox.SelectedItem;
                        mRes.ReservationText3ID = pCb.mID;
                    }
                    if (RefferalComboBox.SelectedItem != null)
                    {
                        SdlCache.ComboStruct pCb = (SdlCache.ComboStruct)RefferalComboBox.SelectedItem;
                        mRes.ReferalID = pCb.mID;
                    }

                    // Pay-by and booked-by contacts are saved only if they already exist. They are
                    // passed by ref, so the server can update the local copies.
                    if (mPayContact.ContactID > 0)
                    {
                        SdlDB.DBServer.SaveContact(ref mPayContact, SdlCache.ActiveUserID);
                    }
                    if (mBookedByContact.ContactID > 0)
                    {
                        SdlDB.DBServer.SaveContact(ref mBookedByContact, SdlCache.ActiveUserID);
                    }

                    mRes.Voucher = VoucherTextBox.Text;

                    if (mRes.ReservationID > 0)
                    {
                        // Pax counts are compared with the values held since the last log, and
                        // each baseline moves as soon as its line is queued.
                        if (mRes.Adults != mStartAdults)
                        {
                            mActivityLogs.Add("Reservation adults changed from " + mStartAdults + " to " + mRes.Adults);
                            mStartAdults = mRes.Adults;
                        }
                        if (mRes.Child1 != mStartChild1)
                        {
                            mActivityLogs.Add("Reservation child1 changed from " + mStartChild1 + " to " + mRes.Child1);
                            mStartChild1 = mRes.Child1;
                        }
                        if (mRes.Child2 != mStartChild2)
                        {
                            mActivityLogs.Add("Reservation child2 changed from " + mStartChild2 + " to " + mRes.Child2);
                            mStartChild2 = mRes.Child2;
                        }
                        if (mRes.Child3 != mStartChild3)
                        {
                            mActivityLogs.Add("Reservation child3 changed from " + mStartChild3 + " to " + mRes.Child3);
                            mStartChild3 = mRes.Child3;
                        }
                    }
                    // Balances are updated before SaveReservation so that they are stored with it.
                    updatebalances();

                    // mRes is passed by ref, and later steps read its ReservationID and status
                    // from the result.
                    retVal = SdlDB.DBServer.SaveReservation(ref mRes, SdlCache.ActiveUserID);

                    // The venue requires reservation taxes, yet none are stored for this
                    // reservation, and ConfResID is not above zero. The reservation is already
                    // saved at this point, but unless the tax dialog ends with Yes the method
                    // returns false. It then skips charging, the activity log and the baseline
                    // updates; queued log lines stay for the next save, and mNoLongStay is not
                    // reset.
                    if (mActiveVenue.ForceTaxSelection && !SdlDB.DBServer.ReservationTaxIDsSelected(mRes.ReservationID) && mRes.ConfResID <= 0)
                    {
                        MessageBox.Show(this, SdlResources.getValue("strErrReservationTaxNoneSaved"), "Semper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor = System.Windows.Forms.Cursors.Default;
                        enableControls();

                        Form pRT = new SulReservationTaxes(mRes.ReservationID, false);
                        pRT.ShowDialog();
                        if (pRT.DialogResult != DialogResult.Yes)
                        {
                            return false;
                        }
                    }

                    mAdults = mRes.Adults;
                    mChild1 = mRes.Child1;
                    mChild2 = mRes.Child2;
                    mChild3 = mRes.Child3;
                    // Charges are generated only after a successful save, and only when the venue
                    // is set to automate transactions on save. Reservations whose ResTypeID is 1
                    // are skipped.
                    if (retVal && SdlDB.DBServer.AutomateVenueTransactions(mRes) == AutomateTransConsts.AutomateWhenSaving)
                    {
                        if (mRes.ResTypeID != 1)
                        {
                            SdhTransactionGenerate pTransGen = null;
                            List<SdhTransaction> pNewTrans = new List<SdhTransaction>();
                            if (mRes.GroupReservationFolio > 0)
                            {
                                // In a group, only the master folio with ChargeMaster set is
                                // charged, and each new transaction is transferred to
                                // GroupReservationFolio. Other group members keep the empty list
                                // and get no charges here.
                                if (mRes.ChargeMaster && mRes.ReservationID == mRes.GroupReservationFolio)
                                {
                                    pTransGen = SdlDB.DBServer.LoadTransactionGenerate(SdlCache.ActiveTerminal.TerminalNo);
                                    pNewTrans = SdlDB.DBServer.ChargeReservation2(ref pTransGen, mRes, true, SdlCache.ActiveUserID, mNoLongStay);
                                    if (pNewTrans != null && pNewTrans.Count > 0)
                                    {
                                        foreach (SdhTransaction pTrans in pNewTrans)
                                        {
                                            SdlDB.DBServer.TransferTransactions(pTrans.TransactionID, mRes.GroupReservationFolio, SdlCache.ActiveUserID);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                pTransGen = SdlDB.DBServer.LoadTransactionGenerate(SdlCache.ActiveTerminal.TerminalNo);
                                pNewTrans = SdlDB.DBServer.ChargeReservation2(ref pTransGen, mRes, true, SdlCache.ActiveUserID, mNoLongStay);
                            }
                            // Generated transactions with a zero amount are listed as missing
                            // rates, one line each with date, product name and description. If two
                            // nights are charged and one has no rate, the warning shows a single
                            // line.
                            if (pNewTrans != null)
                            {
                                bool pMissingRates = false;
                                String pMissingRatesText = "No rate has been defined for the following:\n";
                                for (int i = 0; i < pNewTrans.Count; i++)
                                {
                                    if (pNewTrans[i].Amount == 0)
                                    {
                                        pMissingRates = true;
                                        pMissingRatesText += "\n" + pNewTrans[i].DateEffective.ToString("dd MMMM yyyy") + " - " + SdlCache.GetProductName(pNewTrans[i].ProductID) + " - " + SdlCache.GetProductDescription(pNewTrans[i].ProductID);
                                    }
                                }
                                if (pMissingRates)
                                {
                                    MessageBox.Show(this, pMissingRatesText, "Rates", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }
                    }
                    // The date and status checks run after charging, so they see any new
                    // transactions.
                    checkTransactionDates(false);

                    checkStatus();
                }
            }
            else
            {
                retVal = true; // Return true so error message does not show
            }

            OKButton.Enabled = true;
            CancelResButton.Enabled = true;

            Cursor = System.Windows.Forms.Cursors.Default;

            // AddSRSAvailability runs for an inactive reservation as well, because retVal is true
            // there too.
            if (retVal)
            {
                SdlDB.DBServer.AddSRSAvailability(mRes.ReservationID);
            }

            if (retVal)
            {
                if (mRemarks != mRes.Remarks)
                {
                    // Remarks are compared after trimming, turning each newline, carriage return
                    // and tab into a space, and ignoring case. "Late arrival\r\n" and "late
                    // arrival" compare equal, so nothing is logged and mRemarks is not updated.
                    string pRemarks = System.Text.RegularExpressions.Regex.Replace(mRes.Remarks.Trim(), @"[\n\r\t]", " ");
                    string pOldRemarks = System.Text.RegularExpressions.Regex.Replace(mRemarks.Trim(), @"[\n\r\t]", " ");
                    if (String.Compare(pOldRemarks, pRemarks, true) != 0)
                    {
                        if (String.IsNullOrEmpty(mRemarks.Trim()))
                        {
                            SdlDB.DBServer.AddActivity("User added reservation remarks '" + pRemarks + "'", ActivityCategory.Reservations, mRes.ReservationID, SdlCache.ActiveUserID);
                        }
                        else
                        {
                            SdlDB.DBServer.AddActivity("User changed reservation remarks from '" + pOldRemarks + "'  to  '" + pRemarks + "'", ActivityCategory.Reservations, mRes.ReservationID, SdlCache.ActiveUserID);
                        }
                        mRemarks = mRes.Remarks;
                    }
                }
                if (mOriginalIntTourOperatorID != mRes.IntTourOperatorID)
                {
                    // A change between two missing operators is ignored. A text part is added only
                    // for an ID above zero whose name is found, so 0 to 12 gives "User changed Int
                    // tour operator  to 'Name'".
                    if (mOriginalIntTourOperatorID > 0 || mRes.IntTourOperatorID > 0)
                    {
                        string pOldIntTourOpName = string.Empty;
                        string pNewIntTourOpName = string.Empty;
                        if (mOriginalIntTourOperatorID > 0)
                        {
                            pOldIntTourOpName = SdlCache.GetAccountName(mOriginalIntTourOperatorID);
                        }
                        if (mRes.IntTourOperatorID > 0)
                        {
                            pNewIntTourOpName = SdlCache.GetAccountName(mRes.IntTourOperatorID);
                        }

                        string pText = "User changed Int tour operator ";
                        if (mOriginalIntTourOperatorID > 0 && !string.IsNullOrEmpty(pOldIntTourOpName))
                        {
                            pText = pText + " from '" + pOldIntTourOpName + "'";
                        }
                        if (mRes.IntTourOperatorID > 0 && !string.IsNullOrEmpty(pNewIntTourOpName))
                        {
                            pText = pText + " to '" + pNewIntTourOpName + "'";
                        }

                        SdlDB.DBServer.AddActivity(pText, ActivityCategory.Reservations, mRes.ReservationID, SdlCache.ActiveUserID);
                    }
                }
                // The baseline is updated after every successful save, even when no log line was
                // written.
                mOriginalIntTourOperatorID = mRes.IntTourOperatorID;

                // Queued log lines are written only when the save succeeded. After a failure they
                // stay queued and are written on the next successful save, unless Cancel clears
                // them.
                for (int i = 0; i < mActivityLogs.Count; i++)
                {
                    SdlDB.DBServer.AddActivity(mActivityLogs[i], ActivityCategory.Reservations, mRes.ReservationID, SdlCache.ActiveUserID);
                }
            }
            // mNoLongStay is reset to true at the end of each call that reaches this point, after
            // it has been passed to ChargeReservation2.
            mNoLongStay = true;

            Cursor = System.Windows.Forms.Cursors.Default;

            if (retVal)
            {
                // The report gets the previous departure date, or MinValue if it did not change.
                // The log queue is cleared only after this call.
                reportToBookingCom(BookingComReportType.ModifyReservation, pPrevDepDate);
                mActivityLogs.Clear();
            }
            // The arrival baseline moves even when the save failed, so a later log compares with
            // this value.
            mOriginalArrivalDate = mRes.DateArrival;
            return retVal;
        }
        #region Instance Variables

        #endregion Instance Variables
    }
}
