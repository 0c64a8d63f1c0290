using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SdlBase;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;
using SuReports;

namespace ShSkins
{
    public partial class SuhReserSkin1
    {
        #region Instance Variables

        /// <summary>The guest grid's column that holds the guest's contact ID.</summary>
        private const int ContactIDColumn = 5;

        private SdhReservation mRes;
        private SdlVenueInfo mActiveVenue;
        private SdlContact mPayContact;
        private SdlContact mBookedByContact;
        private DataTable mGuestsDataTable;
        private DataView mGuestsDataView;
        private Action<string> refreshFunc;
        private Action resDebtorsRefreshFunc;
        private string mFormName;
        private bool mMaySave;
        /// <summary>Activity entries queued by saveRes, written once the save succeeds.</summary>
        private List<string> mActivityLogs = new List<string>();
        private bool mNoLongStay = true;
        private DateTime mOriginalArrivalDate;
        private DateTime mOriginalDepartDate;
        private string mRemarks;
        private int mOriginalIntTourOperatorID;
        private short mStartAdults, mStartChild1, mStartChild2, mStartChild3;
        private short mAdults, mChild1, mChild2, mChild3;
        #endregion Instance Variables

        /// <summary>
        /// Opens the reservation for editing and marks it open by the active user until the form
        /// closes. When the form closes through OK or Cancel, pResDebtorsRefreshFunc is called, and
        /// on Cancel pRefreshFunc with pFormName; either may be null. A user without the right to
        /// change reservations, or a reservation locked by its central reservation system, gets
        /// the reservation shown but not saved.
        /// </summary>
        public SuhReserSkin1(SdhReservation pRes, Action<string> pRefreshFunc, Action pResDebtorsRefreshFunc, string pFormName)
        {
            InitializeComponent();
            mRes = pRes;
            refreshFunc = pRefreshFunc;
            resDebtorsRefreshFunc = pResDebtorsRefreshFunc;
            mFormName = pFormName;
            mActiveVenue = SdlDB.DBServer.GetActiveVenue();
            mMaySave = SdlCache.MayExecuteOption(ReplicateOptions.ReservationsChange, false) && !SdlCache.IsLockedByCRS(mRes);
            mPayContact = SdlDB.DBServer.LoadContact(mRes.PaymentContactID);
            mBookedByContact = SdlDB.DBServer.LoadContact(mRes.BookedByContactID);

            // Columns 0 and 1 are the main-guest and payer flags, ContactIDColumn the contact.
            mGuestsDataTable = new DataTable("Guests");
            mGuestsDataTable.Columns.Add("Main", typeof(bool)).DefaultValue = false;
            mGuestsDataTable.Columns.Add("Payer", typeof(bool)).DefaultValue = false;
            mGuestsDataTable.Columns.Add("Firstname", typeof(string));
            mGuestsDataTable.Columns.Add("Lastname", typeof(string));
            mGuestsDataTable.Columns.Add("Comment", typeof(string));
            mGuestsDataTable.Columns.Add("ContactID", typeof(int)).DefaultValue = -1;
            mGuestsDataTable.Columns["Main"].ReadOnly = mGuestsDataTable.Columns["Payer"].ReadOnly = mGuestsDataTable.Columns["ContactID"].ReadOnly = true;
            mGuestsDataView = new DataView(mGuestsDataTable) { AllowDelete = false };
            GuestsDataGrid.DataSource = mGuestsDataView;

            if (mRes.ReservationID > 0)
            {
                SdlDB.DBServer.OpenReservation(mRes.ReservationID, SdlCache.ActiveUserID);
            }
            loadRes();
        }

        /// <summary>Fills the controls from the reservation and takes the baselines saveRes compares with.</summary>
        private void loadRes()
        {
            FolioNoTextBox.Text = mRes.ReservationID.ToString();
            ArrivalDatePicker.Value = mRes.DateArrival;
            DepartDatePicker.Value = mRes.DateDeparture;
            setTime(EtaTimePicker, mRes.ETA);
            setTime(EtdTimePicker, mRes.ETD);
            AdultsTextBox.Text = mRes.Adults.ToString();
            Child1TextBox.Text = mRes.Child1.ToString();
            Child2TextBox.Text = mRes.Child2.ToString();
            Child3TextBox.Text = mRes.Child3.ToString();
            RemarksTextBox.Text = mRes.Remarks;
            User1TextBox.Text = mRes.UserText1;
            User3TextBox.Text = mRes.UserText3;
            VoucherTextBox.Text = mRes.Voucher;
            PaySulEmailAddress.EmailAddress = mPayContact.EmailAddress;
            BookedSulEmailAddress.EmailAddress = mBookedByContact.EmailAddress;

            fillCombo(ResponseUserComboBox, SdlCache.GetComboItems("Users"), mRes.ResponsibleUserID);
            fillCombo(ComboBoxIntTourOperator, SdlCache.Accounts.Select(a => new SdlCache.ComboStruct(a.accountID, a.name)), mRes.IntTourOperatorID);
            fillCombo(ResTypeComboBox, SdlCache.GetComboItems("ReservationTypes"), mRes.ResTypeID);
            fillCombo(ResReasonComboBox, SdlCache.GetComboItems("ReservationReasons"), mRes.ResReasonID);
            fillCombo(MarketComboBox, SdlDB.DBServer.LoadAllMarketCategories().Where(m => m.IsActive).Select(m => new SdlCache.ComboStruct(m.MarketCategoryID, m.Name)), mRes.MarketCatID);
            fillCombo(ReservationText3ComboBox, SdlDB.DBServer.LoadAllReservationText3s().Where(t => t.IsActive).Select(t => new SdlCache.ComboStruct(t.ReservationText3ID, t.Name)), mRes.ReservationText3ID);
            fillCombo(RefferalComboBox, SdlCache.GetComboItems("Referrals"), mRes.ReferalID);

            mOriginalArrivalDate = mRes.DateArrival;
            mOriginalDepartDate = mRes.DateDeparture;
            mRemarks = mRes.Remarks ?? "";
            mStartAdults = mAdults = mRes.Adults;
            mStartChild1 = mChild1 = mRes.Child1;
            mStartChild2 = mChild2 = mRes.Child2;
            mStartChild3 = mChild3 = mRes.Child3;
            mOriginalIntTourOperatorID = mRes.IntTourOperatorID;

            loadContacts();
            doText();
            checkStatus();
            enableControls();
        }

        /// <summary>Shows a time of day ("HH:mm") in a time picker; an empty one leaves the picker as it is.</summary>
        private static void setTime(DateTimePicker pPicker, string pTime)
        {
            TimeSpan pValue;
            if (TimeSpan.TryParse(pTime, out pValue))
            {
                pPicker.Value = DateTime.Today + pValue;
            }
        }

        private static void fillCombo(ComboBox pComboBox, IEnumerable<SdlCache.ComboStruct> pItems, int pSelectedID)
        {
            pComboBox.Items.Clear();
            foreach (SdlCache.ComboStruct pItem in pItems)
            {
                pComboBox.Items.Add(pItem);
                if (pItem.mID == pSelectedID)
                {
                    pComboBox.SelectedItem = pItem;
                }
            }
        }

        /// <summary>Fills the guest grid anew from mRes.Contacts; its rows start unchanged, so saveChangedContacts sees only later edits.</summary>
        private void loadContacts()
        {
            mGuestsDataTable.Rows.Clear();
            foreach (SdlContact pContact in mRes.Contacts)
            {
                mGuestsDataTable.Rows.Add(pContact.ContactID == mRes.ContactID, pContact.ContactID == mRes.PaymentContactID, pContact.Firstname, pContact.Lastname, pContact.Comment, pContact.ContactID);
            }
            mGuestsDataTable.AcceptChanges();
        }

        /// <summary>
        /// Stores the guest grid's pending edits: an edited row's names and comment go to its
        /// contact and a new row becomes a new guest (the main guest when there is none), each
        /// saved through the service. The payer's and booker's e-mail addresses are taken too;
        /// saveRes saves those two contacts.
        /// </summary>
        private void saveChangedContacts()
        {
            BindingContext[mGuestsDataView].EndCurrentEdit();
            bool pChanged = false;
            foreach (DataRow pRow in mGuestsDataTable.Rows)
            {
                if (pRow.RowState == DataRowState.Added || pRow.RowState == DataRowState.Modified)
                {
                    SdlContact pContact = mRes.Contacts.Find(c => c.ContactID == (int)pRow["ContactID"]) ?? SdlDB.DBServer.LoadContact();
                    pContact.Firstname = pRow["Firstname"] as string;
                    pContact.Lastname = pRow["Lastname"] as string;
                    pContact.Comment = pRow["Comment"] as string ?? "";
                    SdlDB.DBServer.SaveContact(ref pContact, SdlCache.ActiveUserID);
                    if (pRow.RowState == DataRowState.Added)
                    {
                        mRes.Contacts.Add(pContact);
                        if (mRes.ContactID <= 0)
                        {
                            mRes.ContactID = pContact.ContactID;
                        }
                    }
                    pChanged = true;
                }
            }
            if (pChanged)
            {
                loadContacts();
            }
            if (mPayContact.ContactID > 0)
            {
                mPayContact.EmailAddress = PaySulEmailAddress.EmailAddress;
            }
            if (mBookedByContact.ContactID > 0)
            {
                mBookedByContact.EmailAddress = BookedSulEmailAddress.EmailAddress;
            }
        }

        /// <summary>Selects the grid row of the current cell, and only it.</summary>
        private void setGridSelected()
        {
            for (int i = 0; i < mGuestsDataView.Count; i++)
            {
                if (i == GuestsDataGrid.CurrentCell.RowNumber)
                {
                    GuestsDataGrid.Select(i);
                }
                else
                {
                    GuestsDataGrid.UnSelect(i);
                }
            }
        }

        /// <summary>The contact ID of the current grid row; -1 on the grid's new row.</summary>
        private int getSelectedContact()
        {
            int pRow = GuestsDataGrid.CurrentCell.RowNumber;
            return pRow < mGuestsDataView.Count ? (int)GuestsDataGrid[pRow, ContactIDColumn] : -1;
        }

        /// <summary>The remarks as they are kept: one remark a line, with no empty lines.</summary>
        private string getRemarks(string pRemarks)
        {
            return string.Join("\r\n", pRemarks.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Trim().Length > 0));
        }

        /// <summary>The form's title, the nights of the stay and the balance.</summary>
        private void doText()
        {
            updatebalances();
            SdlContact pMainGuest = mRes.Contacts.Find(c => c.ContactID == mRes.ContactID);
            Text = "Reservation " + (mRes.ReservationID > 0 ? mRes.ReservationID.ToString() : "(new)") + (pMainGuest == null ? "" : " - " + SdlCache.DisplayName(pMainGuest));
            NightsTextBox.Text = (mRes.DateDeparture.Date - mRes.DateArrival.Date).Days.ToString();
        }

        /// <summary>Shows the reservation's balance: what its transactions come to.</summary>
        private void updatebalances()
        {
            BalanceLabel.Text = "Balance : " + SdlCache.ActiveVenueCurrencySymbol + SdlDB.DBServer.LoadTransactions(mRes.ReservationID).Sum(t => t.Amount).ToString("0.00");
        }

        /// <summary>
        /// Checks the pax boxes and the stay's dates, telling the user what is wrong; the pax that
        /// pass are taken into the reservation.
        /// </summary>
        private bool doAllChecks()
        {
            short pAdults, pChild1, pChild2, pChild3;
            if (!short.TryParse(AdultsTextBox.Text, out pAdults) || !short.TryParse(Child1TextBox.Text, out pChild1) ||
                !short.TryParse(Child2TextBox.Text, out pChild2) || !short.TryParse(Child3TextBox.Text, out pChild3) ||
                pAdults < 0 || pChild1 < 0 || pChild2 < 0 || pChild3 < 0)
            {
                MessageBox.Show(this, "The number of adults and children must be whole numbers, 0 or more.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            if (mRes.DateDeparture.Date <= mRes.DateArrival.Date)
            {
                MessageBox.Show(this, "The departure date must be after the arrival date.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            mRes.Adults = pAdults;
            mRes.Child1 = pChild1;
            mRes.Child2 = pChild2;
            mRes.Child3 = pChild3;
            return true;
        }

        /// <summary>
        /// Checks that the reservation's night charges fall within the stay; unless pQuiet, the
        /// user is told of those that do not. True when all do.
        /// </summary>
        private bool checkTransactionDates(bool pQuiet)
        {
            List<SdhTransaction> pOutside = SdlDB.DBServer.LoadTransactions(mRes.ReservationID).FindAll(t => t.IsAccommodation &&
                (t.DateEffective.Date < mRes.DateArrival.Date || t.DateEffective.Date >= mRes.DateDeparture.Date));
            if (pOutside.Count > 0 && !pQuiet)
            {
                MessageBox.Show(this, "These night charges fall outside the stay:\n" + string.Join("\n", pOutside.Select(t => t.DateEffective.ToString("dd MMMM yyyy") + " - " + t.Amount.ToString("0.00"))),
                    "Semper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return pOutside.Count == 0;
        }

        /// <summary>Shows the reservation's status as it is now.</summary>
        private void checkStatus()
        {
            SulReservationStatus.StatusID = mRes.ReservationStatusID;
        }

        /// <summary>Reports the change of a reservation that came from Booking.com to Booking.com; others are not reported.</summary>
        private void reportToBookingCom(BookingComReportType pReportType, DateTime pPrevDepDate)
        {
            if (!string.IsNullOrEmpty(mRes.BookingComReservationID))
            {
                BookingComClient.ReportReservation(pReportType, mRes, pPrevDepDate);
            }
        }
    }
}
