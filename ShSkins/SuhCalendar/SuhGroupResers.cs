/*
 * Dialog that lists the other reservations with the same group folio and moves one guest to the
 * chosen one. The constructor fills mGroupReses and the list box in the same order, so a list
 * index picks the matching reservation. On OK the guest is added to the target and gets the payer
 * role there when mIsPayer is set. The guest is then taken off the source through SdlCache, each
 * of the guest's transactions is transferred, and the target and the source are saved in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SdlBase;
using SdlBase.SemperWCF;
using SharedUtils;

namespace SuhCalendar
{
    /// <summary>
    /// Moves a guest to another reservation of the group. OK moves the guest onto the chosen
    /// reservation with the guest's transactions, saves both reservations and closes with
    /// DialogResult.OK; a guest who pays for the reservation pays for the new one instead.
    /// </summary>
    public class SuhGroupResers : FormTemplate
    {
        /// <summary>
        /// The guest being moved; its id also picks out the guest's transactions on the source.
        /// </summary>
        private int mContactID;
        private SdhReservation mRes;
        private bool mIsPayer;
        private ListBox ReservationsListBox = new ListBox { Name = "ReservationsListBox", Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(300, 150) };
        private Button OKButton = new Button { Name = "OKButton", Location = new System.Drawing.Point(156, 170), Text = "OK" };
        private Button CancelMoveButton = new Button { Name = "CancelMoveButton", Location = new System.Drawing.Point(237, 170), Text = "Cancel", DialogResult = DialogResult.Cancel };
        /// <summary>
        /// Parallel to ReservationsListBox.Items: entry i is the reservation shown on row i.
        /// </summary>
        private List<SdhReservation> mGroupReses = new List<SdhReservation>();

        public SuhGroupResers(int pContactID, SdhReservation pRes, bool pIsPayer)
        {
            mContactID = pContactID;
            mRes = pRes;
            mIsPayer = pIsPayer;
            Text = "Move guest to reservation";
            ClientSize = new System.Drawing.Size(324, 205);
            Controls.AddRange(new Control[] { ReservationsListBox, OKButton, CancelMoveButton });
            CancelButton = CancelMoveButton;
            OKButton.Click += OKButton_Click;
            // A null result from GetGroupReservations is treated as an empty group, which leaves
            // the list empty.
            foreach (SdhReservation lRes in SdlDB.DBServer.GetGroupReservations(pRes.GroupReservationFolio) ?? new List<SdlBase.LordaliaWCF.SdhReservation>())
            {
                // The source reservation itself is left out, so a guest cannot be moved onto it.
                if (lRes.ReservationID != pRes.ReservationID)
                {
                    mGroupReses.Add(lRes);
                    // Each row shows the id, then the contact's name and surname, then arrival and
                    // departure in dd MMM yyyy form.
                    ReservationsListBox.Items.Add(lRes.ReservationID + "  " + SdlDB.DBServer.GetContactNameSurname(lRes.ContactID) + "  " + lRes.DateArrival.ToString("dd MMM yyyy") + " - " + lRes.DateDeparture.ToString("dd MMM yyyy"));
                }
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // With no row chosen, the dialog stays open and nothing is changed.
            if (ReservationsListBox.SelectedIndex < 0)
            {
                MessageBox.Show(this, "Choose the reservation to move the guest to.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            SdhReservation lTarget = mGroupReses[ReservationsListBox.SelectedIndex];
            // The contact is added to the target before RemoveContactFromReservation takes it off
            // mRes, so Find still sees it here.
            lTarget.Contacts.Add(mRes.Contacts.Find(c => c.ContactID == mContactID));
            // A payer takes the payment role along: the target gets the guest as payer and the
            // source is left with 0.
            if (mIsPayer)
            {
                lTarget.PaymentContactID = mContactID;
                mRes.PaymentContactID = 0;
            }
            // mRes is passed by ref, so the call may replace the reference that is saved below.
            SdlCache.RemoveContactFromReservation(ref mRes, mContactID);
            // Only transactions whose ContactID is the moved guest are transferred; all others
            // stay on the source.
            foreach (SdhTransaction lTrans in SdlDB.DBServer.LoadTransactions(mRes.ReservationID))
            {
                if (lTrans.ContactID == mContactID)
                {
                    SdlDB.DBServer.TransferTransactions(lTrans.TransactionID, lTarget.ReservationID, SdlCache.ActiveUserID);
                }
            }
            // The target is saved first, then the source, and both saves are stamped with the
            // active user's id.
            SdlDB.DBServer.SaveReservation(ref lTarget, SdlCache.ActiveUserID);
            SdlDB.DBServer.SaveReservation(ref mRes, SdlCache.ActiveUserID);
            // Setting DialogResult closes the modal dialog; the caller sees OK only after both
            // saves have returned.
            DialogResult = DialogResult.OK;
        }
    }
}
