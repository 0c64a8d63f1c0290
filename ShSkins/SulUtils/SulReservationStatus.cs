/*
 * Shows a "Status :" label beside a drop-down list of reservation statuses. The list is filled
 * from SdlCache.ReservationStatuses the first time StatusID is set, in the cache's order, so a
 * status's index in the cache is its index in the list.
 */
using System;
using System.Windows.Forms;
using SdlBase;

namespace SulUtils
{
    /// <summary>A reservation's status, chosen from the service's reservation statuses (SdlCache.ReservationStatuses).</summary>
    public class SulReservationStatus : UserControl
    {
        private Label mStatusLabel = new Label { Dock = DockStyle.Left, Width = 50, Text = "Status :" };
        private ComboBox mStatusComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };

        public SulReservationStatus()
        {
            Height = mStatusComboBox.Height;
            Controls.Add(mStatusComboBox);
            // Added last so that it is docked first, taking the left edge before the combo box
            // fills the rest.
            Controls.Add(mStatusLabel);
        }

        /// <summary>Whether the status can be changed; enabling it enables the control as well.</summary>
        public bool ComboBoxEnabled
        {
            get { return mStatusComboBox.Enabled; }
            set
            {
                mStatusComboBox.Enabled = value;
                if (value)
                {
                    // A disabled parent leaves its children unusable, so the control is enabled as
                    // well; disabling leaves it as it is.
                    Enabled = true;
                }
            }
        }

        /// <summary>Shows the status with this id.</summary>
        public int StatusID
        {
            set
            {
                if (mStatusComboBox.Items.Count == 0)
                {
                    SdlCache.ReservationStatuses.ForEach(s => mStatusComboBox.Items.Add(new SdlCache.ComboStruct(s.ReservationStatusID, s.Description)));
                }
                // Gives -1 when no status has the ID, which clears the selection.
                mStatusComboBox.SelectedIndex = SdlCache.ReservationStatuses.FindIndex(s => s.ReservationStatusID == value);
            }
        }
    }
}
