namespace ShSkins
{
    partial class SuhReserSkin1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.RoomDetailLabel = new System.Windows.Forms.Label();
            this.FolioNoTextBox = new System.Windows.Forms.TextBox();
            this.ArrivalDatePicker = new System.Windows.Forms.DateTimePicker();
            this.DepartureDateLabel = new System.Windows.Forms.Label();
            this.DepartDatePicker = new System.Windows.Forms.DateTimePicker();
            this.EtaLabel = new System.Windows.Forms.Label();
            this.EtaTimePicker = new System.Windows.Forms.DateTimePicker();
            this.EtdLabel = new System.Windows.Forms.Label();
            this.EtdTimePicker = new System.Windows.Forms.DateTimePicker();
            this.NightsLabel = new System.Windows.Forms.Label();
            this.NightsTextBox = new System.Windows.Forms.TextBox();
            this.AdultsLabel = new System.Windows.Forms.Label();
            this.AdultsTextBox = new System.Windows.Forms.TextBox();
            this.Child1Label = new System.Windows.Forms.Label();
            this.Child1TextBox = new System.Windows.Forms.TextBox();
            this.Child2Label = new System.Windows.Forms.Label();
            this.Child2TextBox = new System.Windows.Forms.TextBox();
            this.Child3Label = new System.Windows.Forms.Label();
            this.Child3TextBox = new System.Windows.Forms.TextBox();
            this.RateChangeButton = new System.Windows.Forms.Button();
            this.CustomRateButton = new System.Windows.Forms.Button();
            this.MoveButton = new System.Windows.Forms.Button();
            this.moveResButton = new System.Windows.Forms.Button();
            this.NoMoveCheckBox = new System.Windows.Forms.CheckBox();
            this.BalanceLabel = new System.Windows.Forms.Label();
            this.MarketLabel = new System.Windows.Forms.Label();
            this.ResTypeComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ResReasonComboBox = new System.Windows.Forms.ComboBox();
            this.RefferalLabel = new System.Windows.Forms.Label();
            this.RefferalComboBox = new System.Windows.Forms.ComboBox();
            this.VoucherLabel = new System.Windows.Forms.Label();
            this.VoucherTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ComboBoxIntTourOperator = new System.Windows.Forms.ComboBox();
            this.UserCatLabel = new System.Windows.Forms.Label();
            this.MarketComboBox = new System.Windows.Forms.ComboBox();
            this.User1Label = new System.Windows.Forms.Label();
            this.User1TextBox = new System.Windows.Forms.TextBox();
            this.User2Label = new System.Windows.Forms.Label();
            this.ReservationText3ComboBox = new System.Windows.Forms.ComboBox();
            this.User3Label = new System.Windows.Forms.Label();
            this.User3TextBox = new System.Windows.Forms.TextBox();
            this.buttonNewTourOp = new System.Windows.Forms.Button();
            this.ResponseUserComboBox = new System.Windows.Forms.ComboBox();
            this.SulReservationStatus = new SulUtils.SulReservationStatus();
            this.BookedSulEmailAddress = new SulUtils.SulEmailAddress();
            this.BookByChangeButton = new System.Windows.Forms.Button();
            this.BookByAddButton = new System.Windows.Forms.Button();
            this.BookByMoreButton = new System.Windows.Forms.Button();
            this.BookByContactChangeButton = new System.Windows.Forms.Button();
            this.BookByContactAddButton = new System.Windows.Forms.Button();
            this.BookByContactMoreButton = new System.Windows.Forms.Button();
            this.PaySulEmailAddress = new SulUtils.SulEmailAddress();
            this.PayByChangeButton = new System.Windows.Forms.Button();
            this.PayByMoreButton = new System.Windows.Forms.Button();
            this.PayByContactChangeButton = new System.Windows.Forms.Button();
            this.PayByContactMoreButton = new System.Windows.Forms.Button();
            this.GuestsDataGrid = new System.Windows.Forms.DataGrid();
            this.GuestRemoveButton = new System.Windows.Forms.Button();
            this.GuestMoveButton = new System.Windows.Forms.Button();
            this.GuestInfoButton = new System.Windows.Forms.Button();
            this.GuestSurveyButton = new System.Windows.Forms.Button();
            this.GuestSMSButton = new System.Windows.Forms.Button();
            this.GuestProfileButton = new System.Windows.Forms.Button();
            this.GuestEmailButton = new System.Windows.Forms.Button();
            this.GuestSizeButton = new System.Windows.Forms.Button();
            this.RemarksTextBox = new System.Windows.Forms.TextBox();
            this.RemSizeButton = new System.Windows.Forms.Button();
            this.buttonUnlock = new System.Windows.Forms.Button();
            this.Deletebutton = new System.Windows.Forms.Button();
            this.buttonActivityLog = new System.Windows.Forms.Button();
            this.buttonAddReservationTax = new System.Windows.Forms.Button();
            this.buttonDocs = new System.Windows.Forms.Button();
            this.AttachmentsButton = new System.Windows.Forms.Button();
            this.TransactionButton = new System.Windows.Forms.Button();
            this.buttonSpecial = new System.Windows.Forms.Button();
            this.RoomingListButton = new System.Windows.Forms.Button();
            this.GroupButton = new System.Windows.Forms.Button();
            this.GroupTransButton = new System.Windows.Forms.Button();
            this.CopyResButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelResButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.GuestsDataGrid)).BeginInit();
            this.SuspendLayout();
            //
            // RoomDetailLabel
            //
            this.RoomDetailLabel.AutoSize = true;
            this.RoomDetailLabel.Location = new System.Drawing.Point(12, 14);
            this.RoomDetailLabel.Name = "RoomDetailLabel";
            this.RoomDetailLabel.Text = "Room :";
            //
            // FolioNoTextBox
            //
            this.FolioNoTextBox.ReadOnly = true;
            this.FolioNoTextBox.Location = new System.Drawing.Point(300, 10);
            this.FolioNoTextBox.Name = "FolioNoTextBox";
            this.FolioNoTextBox.Size = new System.Drawing.Size(80, 20);
            //
            // ArrivalDatePicker
            //
            this.ArrivalDatePicker.Location = new System.Drawing.Point(100, 36);
            this.ArrivalDatePicker.Name = "ArrivalDatePicker";
            this.ArrivalDatePicker.Size = new System.Drawing.Size(120, 20);
            //
            // DepartureDateLabel
            //
            this.DepartureDateLabel.AutoSize = true;
            this.DepartureDateLabel.Location = new System.Drawing.Point(230, 40);
            this.DepartureDateLabel.Name = "DepartureDateLabel";
            this.DepartureDateLabel.Text = "Departure :";
            //
            // DepartDatePicker
            //
            this.DepartDatePicker.Location = new System.Drawing.Point(300, 36);
            this.DepartDatePicker.Name = "DepartDatePicker";
            this.DepartDatePicker.Size = new System.Drawing.Size(120, 20);
            //
            // EtaLabel
            //
            this.EtaLabel.AutoSize = true;
            this.EtaLabel.Location = new System.Drawing.Point(12, 66);
            this.EtaLabel.Name = "EtaLabel";
            this.EtaLabel.Text = "ETA :";
            //
            // EtaTimePicker
            //
            this.EtaTimePicker.CustomFormat = "HH:mm";
            this.EtaTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.EtaTimePicker.ShowUpDown = true;
            this.EtaTimePicker.Location = new System.Drawing.Point(100, 62);
            this.EtaTimePicker.Name = "EtaTimePicker";
            this.EtaTimePicker.Size = new System.Drawing.Size(80, 20);
            //
            // EtdLabel
            //
            this.EtdLabel.AutoSize = true;
            this.EtdLabel.Location = new System.Drawing.Point(230, 66);
            this.EtdLabel.Name = "EtdLabel";
            this.EtdLabel.Text = "ETD :";
            //
            // EtdTimePicker
            //
            this.EtdTimePicker.CustomFormat = "HH:mm";
            this.EtdTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.EtdTimePicker.ShowUpDown = true;
            this.EtdTimePicker.Location = new System.Drawing.Point(300, 62);
            this.EtdTimePicker.Name = "EtdTimePicker";
            this.EtdTimePicker.Size = new System.Drawing.Size(80, 20);
            //
            // NightsLabel
            //
            this.NightsLabel.AutoSize = true;
            this.NightsLabel.Location = new System.Drawing.Point(12, 100);
            this.NightsLabel.Name = "NightsLabel";
            this.NightsLabel.Text = "Nights :";
            //
            // NightsTextBox
            //
            this.NightsTextBox.ReadOnly = true;
            this.NightsTextBox.Location = new System.Drawing.Point(100, 96);
            this.NightsTextBox.Name = "NightsTextBox";
            this.NightsTextBox.Size = new System.Drawing.Size(40, 20);
            //
            // AdultsLabel
            //
            this.AdultsLabel.AutoSize = true;
            this.AdultsLabel.Location = new System.Drawing.Point(12, 144);
            this.AdultsLabel.Name = "AdultsLabel";
            this.AdultsLabel.Text = "Adults :";
            //
            // AdultsTextBox
            //
            this.AdultsTextBox.Location = new System.Drawing.Point(100, 140);
            this.AdultsTextBox.Name = "AdultsTextBox";
            this.AdultsTextBox.Size = new System.Drawing.Size(40, 20);
            //
            // Child1Label
            //
            this.Child1Label.AutoSize = true;
            this.Child1Label.Location = new System.Drawing.Point(185, 144);
            this.Child1Label.Name = "Child1Label";
            this.Child1Label.Text = "Children :";
            //
            // Child1TextBox
            //
            this.Child1TextBox.Location = new System.Drawing.Point(265, 140);
            this.Child1TextBox.Name = "Child1TextBox";
            this.Child1TextBox.Size = new System.Drawing.Size(40, 20);
            //
            // Child2Label
            //
            this.Child2Label.AutoSize = true;
            this.Child2Label.Location = new System.Drawing.Point(12, 168);
            this.Child2Label.Name = "Child2Label";
            this.Child2Label.Text = "Children 2 :";
            //
            // Child2TextBox
            //
            this.Child2TextBox.Location = new System.Drawing.Point(100, 164);
            this.Child2TextBox.Name = "Child2TextBox";
            this.Child2TextBox.Size = new System.Drawing.Size(40, 20);
            //
            // Child3Label
            //
            this.Child3Label.AutoSize = true;
            this.Child3Label.Location = new System.Drawing.Point(185, 168);
            this.Child3Label.Name = "Child3Label";
            this.Child3Label.Text = "Children 3 :";
            //
            // Child3TextBox
            //
            this.Child3TextBox.Location = new System.Drawing.Point(265, 164);
            this.Child3TextBox.Name = "Child3TextBox";
            this.Child3TextBox.Size = new System.Drawing.Size(40, 20);
            //
            // RateChangeButton
            //
            this.RateChangeButton.Location = new System.Drawing.Point(12, 196);
            this.RateChangeButton.Name = "RateChangeButton";
            this.RateChangeButton.Size = new System.Drawing.Size(95, 23);
            this.RateChangeButton.Text = "Rate";
            //
            // CustomRateButton
            //
            this.CustomRateButton.Location = new System.Drawing.Point(112, 196);
            this.CustomRateButton.Name = "CustomRateButton";
            this.CustomRateButton.Size = new System.Drawing.Size(95, 23);
            this.CustomRateButton.Text = "Custom rate";
            //
            // MoveButton
            //
            this.MoveButton.Location = new System.Drawing.Point(212, 196);
            this.MoveButton.Name = "MoveButton";
            this.MoveButton.Size = new System.Drawing.Size(95, 23);
            this.MoveButton.Text = "Move room";
            //
            // moveResButton
            //
            this.moveResButton.Location = new System.Drawing.Point(312, 196);
            this.moveResButton.Name = "moveResButton";
            this.moveResButton.Size = new System.Drawing.Size(95, 23);
            this.moveResButton.Text = "Move time";
            //
            // NoMoveCheckBox
            //
            this.NoMoveCheckBox.Location = new System.Drawing.Point(12, 226);
            this.NoMoveCheckBox.Name = "NoMoveCheckBox";
            this.NoMoveCheckBox.Size = new System.Drawing.Size(95, 17);
            this.NoMoveCheckBox.Text = "No move";
            //
            // BalanceLabel
            //
            this.BalanceLabel.AutoSize = true;
            this.BalanceLabel.Location = new System.Drawing.Point(120, 228);
            this.BalanceLabel.Name = "BalanceLabel";
            this.BalanceLabel.Text = "Balance :";
            //
            // MarketLabel
            //
            this.MarketLabel.AutoSize = true;
            this.MarketLabel.Location = new System.Drawing.Point(440, 14);
            this.MarketLabel.Name = "MarketLabel";
            this.MarketLabel.Text = "Type :";
            //
            // ResTypeComboBox
            //
            this.ResTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ResTypeComboBox.Location = new System.Drawing.Point(540, 10);
            this.ResTypeComboBox.Name = "ResTypeComboBox";
            this.ResTypeComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(440, 38);
            this.label2.Name = "label2";
            this.label2.Text = "Reason :";
            //
            // ResReasonComboBox
            //
            this.ResReasonComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ResReasonComboBox.Location = new System.Drawing.Point(540, 34);
            this.ResReasonComboBox.Name = "ResReasonComboBox";
            this.ResReasonComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // RefferalLabel
            //
            this.RefferalLabel.AutoSize = true;
            this.RefferalLabel.Location = new System.Drawing.Point(440, 62);
            this.RefferalLabel.Name = "RefferalLabel";
            this.RefferalLabel.Text = "Referral :";
            //
            // RefferalComboBox
            //
            this.RefferalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RefferalComboBox.Location = new System.Drawing.Point(540, 58);
            this.RefferalComboBox.Name = "RefferalComboBox";
            this.RefferalComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // VoucherLabel
            //
            this.VoucherLabel.AutoSize = true;
            this.VoucherLabel.Location = new System.Drawing.Point(440, 86);
            this.VoucherLabel.Name = "VoucherLabel";
            this.VoucherLabel.Text = "Voucher :";
            //
            // VoucherTextBox
            //
            this.VoucherTextBox.Location = new System.Drawing.Point(540, 82);
            this.VoucherTextBox.Name = "VoucherTextBox";
            this.VoucherTextBox.Size = new System.Drawing.Size(200, 21);
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(440, 110);
            this.label8.Name = "label8";
            this.label8.Text = "Tour operator :";
            //
            // ComboBoxIntTourOperator
            //
            this.ComboBoxIntTourOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxIntTourOperator.Location = new System.Drawing.Point(540, 106);
            this.ComboBoxIntTourOperator.Name = "ComboBoxIntTourOperator";
            this.ComboBoxIntTourOperator.Size = new System.Drawing.Size(160, 21);
            //
            // UserCatLabel
            //
            this.UserCatLabel.AutoSize = true;
            this.UserCatLabel.Location = new System.Drawing.Point(440, 134);
            this.UserCatLabel.Name = "UserCatLabel";
            this.UserCatLabel.Text = "Market :";
            //
            // MarketComboBox
            //
            this.MarketComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MarketComboBox.Location = new System.Drawing.Point(540, 130);
            this.MarketComboBox.Name = "MarketComboBox";
            this.MarketComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // User1Label
            //
            this.User1Label.AutoSize = true;
            this.User1Label.Location = new System.Drawing.Point(440, 158);
            this.User1Label.Name = "User1Label";
            this.User1Label.Text = "User text 1 :";
            //
            // User1TextBox
            //
            this.User1TextBox.Location = new System.Drawing.Point(540, 154);
            this.User1TextBox.Name = "User1TextBox";
            this.User1TextBox.Size = new System.Drawing.Size(200, 21);
            //
            // User2Label
            //
            this.User2Label.AutoSize = true;
            this.User2Label.Location = new System.Drawing.Point(440, 182);
            this.User2Label.Name = "User2Label";
            this.User2Label.Text = "User text 2 :";
            //
            // ReservationText3ComboBox
            //
            this.ReservationText3ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ReservationText3ComboBox.Location = new System.Drawing.Point(540, 178);
            this.ReservationText3ComboBox.Name = "ReservationText3ComboBox";
            this.ReservationText3ComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // User3Label
            //
            this.User3Label.AutoSize = true;
            this.User3Label.Location = new System.Drawing.Point(440, 206);
            this.User3Label.Name = "User3Label";
            this.User3Label.Text = "User text 3 :";
            //
            // User3TextBox
            //
            this.User3TextBox.Location = new System.Drawing.Point(540, 202);
            this.User3TextBox.Name = "User3TextBox";
            this.User3TextBox.Size = new System.Drawing.Size(200, 21);
            //
            // buttonNewTourOp
            //
            this.buttonNewTourOp.Location = new System.Drawing.Point(705, 105);
            this.buttonNewTourOp.Name = "buttonNewTourOp";
            this.buttonNewTourOp.Size = new System.Drawing.Size(35, 23);
            this.buttonNewTourOp.Text = "New";
            //
            // ResponseUserComboBox
            //
            this.ResponseUserComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ResponseUserComboBox.Location = new System.Drawing.Point(540, 226);
            this.ResponseUserComboBox.Name = "ResponseUserComboBox";
            this.ResponseUserComboBox.Size = new System.Drawing.Size(200, 21);
            //
            // SulReservationStatus
            //
            this.SulReservationStatus.Location = new System.Drawing.Point(440, 252);
            this.SulReservationStatus.Name = "SulReservationStatus";
            this.SulReservationStatus.Size = new System.Drawing.Size(300, 21);
            //
            // BookedSulEmailAddress
            //
            this.BookedSulEmailAddress.Location = new System.Drawing.Point(12, 256);
            this.BookedSulEmailAddress.Name = "BookedSulEmailAddress";
            this.BookedSulEmailAddress.Size = new System.Drawing.Size(200, 20);
            //
            // BookByChangeButton
            //
            this.BookByChangeButton.Location = new System.Drawing.Point(12, 280);
            this.BookByChangeButton.Name = "BookByChangeButton";
            this.BookByChangeButton.Size = new System.Drawing.Size(65, 23);
            this.BookByChangeButton.Text = "Booker";
            //
            // BookByAddButton
            //
            this.BookByAddButton.Location = new System.Drawing.Point(82, 280);
            this.BookByAddButton.Name = "BookByAddButton";
            this.BookByAddButton.Size = new System.Drawing.Size(65, 23);
            this.BookByAddButton.Text = "Add";
            //
            // BookByMoreButton
            //
            this.BookByMoreButton.Location = new System.Drawing.Point(152, 280);
            this.BookByMoreButton.Name = "BookByMoreButton";
            this.BookByMoreButton.Size = new System.Drawing.Size(65, 23);
            this.BookByMoreButton.Text = "More";
            //
            // BookByContactChangeButton
            //
            this.BookByContactChangeButton.Location = new System.Drawing.Point(222, 280);
            this.BookByContactChangeButton.Name = "BookByContactChangeButton";
            this.BookByContactChangeButton.Size = new System.Drawing.Size(65, 23);
            this.BookByContactChangeButton.Text = "Contact";
            //
            // BookByContactAddButton
            //
            this.BookByContactAddButton.Location = new System.Drawing.Point(292, 280);
            this.BookByContactAddButton.Name = "BookByContactAddButton";
            this.BookByContactAddButton.Size = new System.Drawing.Size(65, 23);
            this.BookByContactAddButton.Text = "Add";
            //
            // BookByContactMoreButton
            //
            this.BookByContactMoreButton.Location = new System.Drawing.Point(362, 280);
            this.BookByContactMoreButton.Name = "BookByContactMoreButton";
            this.BookByContactMoreButton.Size = new System.Drawing.Size(65, 23);
            this.BookByContactMoreButton.Text = "More";
            //
            // PaySulEmailAddress
            //
            this.PaySulEmailAddress.Location = new System.Drawing.Point(12, 310);
            this.PaySulEmailAddress.Name = "PaySulEmailAddress";
            this.PaySulEmailAddress.Size = new System.Drawing.Size(200, 20);
            //
            // PayByChangeButton
            //
            this.PayByChangeButton.Location = new System.Drawing.Point(12, 334);
            this.PayByChangeButton.Name = "PayByChangeButton";
            this.PayByChangeButton.Size = new System.Drawing.Size(65, 23);
            this.PayByChangeButton.Text = "Payer";
            //
            // PayByMoreButton
            //
            this.PayByMoreButton.Location = new System.Drawing.Point(82, 334);
            this.PayByMoreButton.Name = "PayByMoreButton";
            this.PayByMoreButton.Size = new System.Drawing.Size(65, 23);
            this.PayByMoreButton.Text = "More";
            //
            // PayByContactChangeButton
            //
            this.PayByContactChangeButton.Location = new System.Drawing.Point(152, 334);
            this.PayByContactChangeButton.Name = "PayByContactChangeButton";
            this.PayByContactChangeButton.Size = new System.Drawing.Size(65, 23);
            this.PayByContactChangeButton.Text = "Contact";
            //
            // PayByContactMoreButton
            //
            this.PayByContactMoreButton.Location = new System.Drawing.Point(222, 334);
            this.PayByContactMoreButton.Name = "PayByContactMoreButton";
            this.PayByContactMoreButton.Size = new System.Drawing.Size(65, 23);
            this.PayByContactMoreButton.Text = "More";
            //
            // GuestsDataGrid
            //
            this.GuestsDataGrid.Location = new System.Drawing.Point(12, 366);
            this.GuestsDataGrid.Name = "GuestsDataGrid";
            this.GuestsDataGrid.Size = new System.Drawing.Size(600, 130);
            //
            // GuestRemoveButton
            //
            this.GuestRemoveButton.Location = new System.Drawing.Point(620, 366);
            this.GuestRemoveButton.Name = "GuestRemoveButton";
            this.GuestRemoveButton.Size = new System.Drawing.Size(58, 23);
            this.GuestRemoveButton.Text = "Remove";
            this.GuestRemoveButton.Click += new System.EventHandler(this.GuestRemoveButton_Click);
            //
            // GuestMoveButton
            //
            this.GuestMoveButton.Location = new System.Drawing.Point(682, 366);
            this.GuestMoveButton.Name = "GuestMoveButton";
            this.GuestMoveButton.Size = new System.Drawing.Size(58, 23);
            this.GuestMoveButton.Text = "Move";
            this.GuestMoveButton.Click += new System.EventHandler(this.GuestMoveButton_Click);
            //
            // GuestInfoButton
            //
            this.GuestInfoButton.Location = new System.Drawing.Point(620, 394);
            this.GuestInfoButton.Name = "GuestInfoButton";
            this.GuestInfoButton.Size = new System.Drawing.Size(58, 23);
            this.GuestInfoButton.Text = "Info";
            //
            // GuestSurveyButton
            //
            this.GuestSurveyButton.Location = new System.Drawing.Point(682, 394);
            this.GuestSurveyButton.Name = "GuestSurveyButton";
            this.GuestSurveyButton.Size = new System.Drawing.Size(58, 23);
            this.GuestSurveyButton.Text = "Survey";
            //
            // GuestSMSButton
            //
            this.GuestSMSButton.Location = new System.Drawing.Point(620, 422);
            this.GuestSMSButton.Name = "GuestSMSButton";
            this.GuestSMSButton.Size = new System.Drawing.Size(58, 23);
            this.GuestSMSButton.Text = "SMS";
            //
            // GuestProfileButton
            //
            this.GuestProfileButton.Location = new System.Drawing.Point(682, 422);
            this.GuestProfileButton.Name = "GuestProfileButton";
            this.GuestProfileButton.Size = new System.Drawing.Size(58, 23);
            this.GuestProfileButton.Text = "Profile";
            //
            // GuestEmailButton
            //
            this.GuestEmailButton.Location = new System.Drawing.Point(620, 450);
            this.GuestEmailButton.Name = "GuestEmailButton";
            this.GuestEmailButton.Size = new System.Drawing.Size(58, 23);
            this.GuestEmailButton.Text = "E-mail";
            //
            // GuestSizeButton
            //
            this.GuestSizeButton.Location = new System.Drawing.Point(682, 450);
            this.GuestSizeButton.Name = "GuestSizeButton";
            this.GuestSizeButton.Size = new System.Drawing.Size(58, 23);
            this.GuestSizeButton.Text = "Size";
            //
            // RemarksTextBox
            //
            this.RemarksTextBox.Multiline = true;
            this.RemarksTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.RemarksTextBox.Location = new System.Drawing.Point(12, 504);
            this.RemarksTextBox.Name = "RemarksTextBox";
            this.RemarksTextBox.Size = new System.Drawing.Size(600, 60);
            //
            // RemSizeButton
            //
            this.RemSizeButton.Location = new System.Drawing.Point(620, 504);
            this.RemSizeButton.Name = "RemSizeButton";
            this.RemSizeButton.Size = new System.Drawing.Size(58, 23);
            this.RemSizeButton.Text = "Size";
            //
            // buttonUnlock
            //
            this.buttonUnlock.Location = new System.Drawing.Point(12, 576);
            this.buttonUnlock.Name = "buttonUnlock";
            this.buttonUnlock.Size = new System.Drawing.Size(87, 23);
            this.buttonUnlock.Text = "Unlock";
            //
            // Deletebutton
            //
            this.Deletebutton.Location = new System.Drawing.Point(104, 576);
            this.Deletebutton.Name = "Deletebutton";
            this.Deletebutton.Size = new System.Drawing.Size(87, 23);
            this.Deletebutton.Text = "Delete";
            //
            // buttonActivityLog
            //
            this.buttonActivityLog.Location = new System.Drawing.Point(196, 576);
            this.buttonActivityLog.Name = "buttonActivityLog";
            this.buttonActivityLog.Size = new System.Drawing.Size(87, 23);
            this.buttonActivityLog.Text = "Activity";
            //
            // buttonAddReservationTax
            //
            this.buttonAddReservationTax.Location = new System.Drawing.Point(288, 576);
            this.buttonAddReservationTax.Name = "buttonAddReservationTax";
            this.buttonAddReservationTax.Size = new System.Drawing.Size(87, 23);
            this.buttonAddReservationTax.Text = "Taxes";
            //
            // buttonDocs
            //
            this.buttonDocs.Location = new System.Drawing.Point(380, 576);
            this.buttonDocs.Name = "buttonDocs";
            this.buttonDocs.Size = new System.Drawing.Size(87, 23);
            this.buttonDocs.Text = "Documents";
            //
            // AttachmentsButton
            //
            this.AttachmentsButton.Location = new System.Drawing.Point(472, 576);
            this.AttachmentsButton.Name = "AttachmentsButton";
            this.AttachmentsButton.Size = new System.Drawing.Size(87, 23);
            this.AttachmentsButton.Text = "Attachments";
            //
            // TransactionButton
            //
            this.TransactionButton.Location = new System.Drawing.Point(564, 576);
            this.TransactionButton.Name = "TransactionButton";
            this.TransactionButton.Size = new System.Drawing.Size(87, 23);
            this.TransactionButton.Text = "Transactions";
            //
            // buttonSpecial
            //
            this.buttonSpecial.Location = new System.Drawing.Point(656, 576);
            this.buttonSpecial.Name = "buttonSpecial";
            this.buttonSpecial.Size = new System.Drawing.Size(87, 23);
            this.buttonSpecial.Text = "Special";
            //
            // RoomingListButton
            //
            this.RoomingListButton.Location = new System.Drawing.Point(12, 604);
            this.RoomingListButton.Name = "RoomingListButton";
            this.RoomingListButton.Size = new System.Drawing.Size(87, 23);
            this.RoomingListButton.Text = "Rooming list";
            //
            // GroupButton
            //
            this.GroupButton.Location = new System.Drawing.Point(104, 604);
            this.GroupButton.Name = "GroupButton";
            this.GroupButton.Size = new System.Drawing.Size(87, 23);
            this.GroupButton.Text = "Group";
            //
            // GroupTransButton
            //
            this.GroupTransButton.Location = new System.Drawing.Point(196, 604);
            this.GroupTransButton.Name = "GroupTransButton";
            this.GroupTransButton.Size = new System.Drawing.Size(87, 23);
            this.GroupTransButton.Text = "Group trans.";
            //
            // CopyResButton
            //
            this.CopyResButton.Location = new System.Drawing.Point(288, 604);
            this.CopyResButton.Name = "CopyResButton";
            this.CopyResButton.Size = new System.Drawing.Size(87, 23);
            this.CopyResButton.Text = "Copy";
            //
            // SaveButton
            //
            this.SaveButton.Location = new System.Drawing.Point(380, 604);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(87, 23);
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            //
            // OKButton
            //
            this.OKButton.Location = new System.Drawing.Point(472, 604);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(87, 23);
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            //
            // CancelResButton
            //
            this.CancelResButton.Location = new System.Drawing.Point(564, 604);
            this.CancelResButton.Name = "CancelResButton";
            this.CancelResButton.Size = new System.Drawing.Size(87, 23);
            this.CancelResButton.Text = "Cancel";
            this.CancelResButton.Click += new System.EventHandler(this.CancelResButton_Click);
            //
            // SuhReserSkin1
            //
            this.ClientSize = new System.Drawing.Size(760, 635);
            this.Controls.Add(this.RoomDetailLabel);
            this.Controls.Add(this.FolioNoTextBox);
            this.Controls.Add(this.ArrivalDatePicker);
            this.Controls.Add(this.DepartureDateLabel);
            this.Controls.Add(this.DepartDatePicker);
            this.Controls.Add(this.EtaLabel);
            this.Controls.Add(this.EtaTimePicker);
            this.Controls.Add(this.EtdLabel);
            this.Controls.Add(this.EtdTimePicker);
            this.Controls.Add(this.NightsLabel);
            this.Controls.Add(this.NightsTextBox);
            this.Controls.Add(this.AdultsLabel);
            this.Controls.Add(this.AdultsTextBox);
            this.Controls.Add(this.Child1Label);
            this.Controls.Add(this.Child1TextBox);
            this.Controls.Add(this.Child2Label);
            this.Controls.Add(this.Child2TextBox);
            this.Controls.Add(this.Child3Label);
            this.Controls.Add(this.Child3TextBox);
            this.Controls.Add(this.RateChangeButton);
            this.Controls.Add(this.CustomRateButton);
            this.Controls.Add(this.MoveButton);
            this.Controls.Add(this.moveResButton);
            this.Controls.Add(this.NoMoveCheckBox);
            this.Controls.Add(this.BalanceLabel);
            this.Controls.Add(this.MarketLabel);
            this.Controls.Add(this.ResTypeComboBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ResReasonComboBox);
            this.Controls.Add(this.RefferalLabel);
            this.Controls.Add(this.RefferalComboBox);
            this.Controls.Add(this.VoucherLabel);
            this.Controls.Add(this.VoucherTextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.ComboBoxIntTourOperator);
            this.Controls.Add(this.UserCatLabel);
            this.Controls.Add(this.MarketComboBox);
            this.Controls.Add(this.User1Label);
            this.Controls.Add(this.User1TextBox);
            this.Controls.Add(this.User2Label);
            this.Controls.Add(this.ReservationText3ComboBox);
            this.Controls.Add(this.User3Label);
            this.Controls.Add(this.User3TextBox);
            this.Controls.Add(this.buttonNewTourOp);
            this.Controls.Add(this.ResponseUserComboBox);
            this.Controls.Add(this.SulReservationStatus);
            this.Controls.Add(this.BookedSulEmailAddress);
            this.Controls.Add(this.BookByChangeButton);
            this.Controls.Add(this.BookByAddButton);
            this.Controls.Add(this.BookByMoreButton);
            this.Controls.Add(this.BookByContactChangeButton);
            this.Controls.Add(this.BookByContactAddButton);
            this.Controls.Add(this.BookByContactMoreButton);
            this.Controls.Add(this.PaySulEmailAddress);
            this.Controls.Add(this.PayByChangeButton);
            this.Controls.Add(this.PayByMoreButton);
            this.Controls.Add(this.PayByContactChangeButton);
            this.Controls.Add(this.PayByContactMoreButton);
            this.Controls.Add(this.GuestsDataGrid);
            this.Controls.Add(this.GuestRemoveButton);
            this.Controls.Add(this.GuestMoveButton);
            this.Controls.Add(this.GuestInfoButton);
            this.Controls.Add(this.GuestSurveyButton);
            this.Controls.Add(this.GuestSMSButton);
            this.Controls.Add(this.GuestProfileButton);
            this.Controls.Add(this.GuestEmailButton);
            this.Controls.Add(this.GuestSizeButton);
            this.Controls.Add(this.RemarksTextBox);
            this.Controls.Add(this.RemSizeButton);
            this.Controls.Add(this.buttonUnlock);
            this.Controls.Add(this.Deletebutton);
            this.Controls.Add(this.buttonActivityLog);
            this.Controls.Add(this.buttonAddReservationTax);
            this.Controls.Add(this.buttonDocs);
            this.Controls.Add(this.AttachmentsButton);
            this.Controls.Add(this.TransactionButton);
            this.Controls.Add(this.buttonSpecial);
            this.Controls.Add(this.RoomingListButton);
            this.Controls.Add(this.GroupButton);
            this.Controls.Add(this.GroupTransButton);
            this.Controls.Add(this.CopyResButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelResButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SuhReserSkin1";
            this.Text = "Reservation";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SuhReserSkin1_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.GuestsDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label RoomDetailLabel;
        private System.Windows.Forms.TextBox FolioNoTextBox;
        private System.Windows.Forms.DateTimePicker ArrivalDatePicker;
        private System.Windows.Forms.Label DepartureDateLabel;
        private System.Windows.Forms.DateTimePicker DepartDatePicker;
        private System.Windows.Forms.Label EtaLabel;
        private System.Windows.Forms.DateTimePicker EtaTimePicker;
        private System.Windows.Forms.Label EtdLabel;
        private System.Windows.Forms.DateTimePicker EtdTimePicker;
        private System.Windows.Forms.Label NightsLabel;
        private System.Windows.Forms.TextBox NightsTextBox;
        private System.Windows.Forms.Label AdultsLabel;
        private System.Windows.Forms.TextBox AdultsTextBox;
        private System.Windows.Forms.Label Child1Label;
        private System.Windows.Forms.TextBox Child1TextBox;
        private System.Windows.Forms.Label Child2Label;
        private System.Windows.Forms.TextBox Child2TextBox;
        private System.Windows.Forms.Label Child3Label;
        private System.Windows.Forms.TextBox Child3TextBox;
        private System.Windows.Forms.Button RateChangeButton;
        private System.Windows.Forms.Button CustomRateButton;
        private System.Windows.Forms.Button MoveButton;
        private System.Windows.Forms.Button moveResButton;
        private System.Windows.Forms.CheckBox NoMoveCheckBox;
        private System.Windows.Forms.Label BalanceLabel;
        private System.Windows.Forms.Label MarketLabel;
        private System.Windows.Forms.ComboBox ResTypeComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ResReasonComboBox;
        private System.Windows.Forms.Label RefferalLabel;
        private System.Windows.Forms.ComboBox RefferalComboBox;
        private System.Windows.Forms.Label VoucherLabel;
        private System.Windows.Forms.TextBox VoucherTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox ComboBoxIntTourOperator;
        private System.Windows.Forms.Label UserCatLabel;
        private System.Windows.Forms.ComboBox MarketComboBox;
        private System.Windows.Forms.Label User1Label;
        private System.Windows.Forms.TextBox User1TextBox;
        private System.Windows.Forms.Label User2Label;
        private System.Windows.Forms.ComboBox ReservationText3ComboBox;
        private System.Windows.Forms.Label User3Label;
        private System.Windows.Forms.TextBox User3TextBox;
        private System.Windows.Forms.Button buttonNewTourOp;
        private System.Windows.Forms.ComboBox ResponseUserComboBox;
        private SulUtils.SulReservationStatus SulReservationStatus;
        private SulUtils.SulEmailAddress BookedSulEmailAddress;
        private System.Windows.Forms.Button BookByChangeButton;
        private System.Windows.Forms.Button BookByAddButton;
        private System.Windows.Forms.Button BookByMoreButton;
        private System.Windows.Forms.Button BookByContactChangeButton;
        private System.Windows.Forms.Button BookByContactAddButton;
        private System.Windows.Forms.Button BookByContactMoreButton;
        private SulUtils.SulEmailAddress PaySulEmailAddress;
        private System.Windows.Forms.Button PayByChangeButton;
        private System.Windows.Forms.Button PayByMoreButton;
        private System.Windows.Forms.Button PayByContactChangeButton;
        private System.Windows.Forms.Button PayByContactMoreButton;
        private System.Windows.Forms.DataGrid GuestsDataGrid;
        private System.Windows.Forms.Button GuestRemoveButton;
        private System.Windows.Forms.Button GuestMoveButton;
        private System.Windows.Forms.Button GuestInfoButton;
        private System.Windows.Forms.Button GuestSurveyButton;
        private System.Windows.Forms.Button GuestSMSButton;
        private System.Windows.Forms.Button GuestProfileButton;
        private System.Windows.Forms.Button GuestEmailButton;
        private System.Windows.Forms.Button GuestSizeButton;
        private System.Windows.Forms.TextBox RemarksTextBox;
        private System.Windows.Forms.Button RemSizeButton;
        private System.Windows.Forms.Button buttonUnlock;
        private System.Windows.Forms.Button Deletebutton;
        private System.Windows.Forms.Button buttonActivityLog;
        private System.Windows.Forms.Button buttonAddReservationTax;
        private System.Windows.Forms.Button buttonDocs;
        private System.Windows.Forms.Button AttachmentsButton;
        private System.Windows.Forms.Button TransactionButton;
        private System.Windows.Forms.Button buttonSpecial;
        private System.Windows.Forms.Button RoomingListButton;
        private System.Windows.Forms.Button GroupButton;
        private System.Windows.Forms.Button GroupTransButton;
        private System.Windows.Forms.Button CopyResButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelResButton;
    }
}
