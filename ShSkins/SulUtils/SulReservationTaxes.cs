/*
 * Dialog that shows every tax in the cached Taxes look-up as a check box, ticking those the
 * reservation already has. OK refuses an empty choice, collects the ids of the ticked items and
 * saves them with the active user's id. Cancel, and Escape through CancelButton, close it with No.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SdlBase;
using SharedUtils;

namespace SulUtils
{
    /// <summary>
    /// The taxes of a reservation, chosen from the service's Taxes look-up. OK saves the choice and
    /// closes with DialogResult.Yes; at least one tax must be chosen. pReadOnly only shows them.
    /// </summary>
    public class SulReservationTaxes : FormTemplate
    {
        /// <summary>
        /// The reservation whose tax ids are loaded in the constructor and saved on OK.
        /// </summary>
        private int mReservationID;
        private CheckedListBox TaxesListBox = new CheckedListBox { Name = "TaxesListBox", Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(260, 120), CheckOnClick = true };
        private Button OKButton = new Button { Name = "OKButton", Location = new System.Drawing.Point(116, 140), Text = "OK" };
        private Button CancelTaxButton = new Button { Name = "CancelTaxButton", Location = new System.Drawing.Point(197, 140), Text = "Cancel", DialogResult = DialogResult.No };

        public SulReservationTaxes(int pReservationID, bool pReadOnly)
        {
            mReservationID = pReservationID;
            Text = "Reservation taxes";
            ClientSize = new System.Drawing.Size(284, 175);
            Controls.AddRange(new Control[] { TaxesListBox, OKButton, CancelTaxButton });
            CancelButton = CancelTaxButton;
            OKButton.Click += OKButton_Click;
            // The ids now saved for the reservation; a look-up tax whose mID is in this list
            // starts checked.
            List<int> lSelected = SdlDB.DBServer.LoadReservationTaxIDs(pReservationID);
            foreach (SdlCache.ComboStruct lTax in SdlCache.GetComboItems("Taxes"))
            {
                // The ComboStruct itself is the list item, so the OK handler can read mID back
                // from CheckedItems.
                TaxesListBox.Items.Add(lTax, lSelected.Contains(lTax.mID));
            }
            // Read-only mode disables both the list and OK, so only Cancel can close the dialog.
            TaxesListBox.Enabled = OKButton.Enabled = !pReadOnly;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (TaxesListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, "Choose at least one tax.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<int> lTaxIDs = new List<int>();
            // With three taxes shown and the first and third ticked, lTaxIDs ends up holding those
            // two mIDs in list order.
            foreach (SdlCache.ComboStruct lTax in TaxesListBox.CheckedItems)
            {
                lTaxIDs.Add(lTax.mID);
            }
            SdlDB.DBServer.SaveReservationTaxIDs(mReservationID, lTaxIDs, SdlCache.ActiveUserID);
            DialogResult = DialogResult.Yes;
        }
    }
}
