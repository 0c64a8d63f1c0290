using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SdlBase;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Enums;
using ShSkins;
using SuReports;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShSkins.Tests
{
    /// <summary>A fresh service with a hotel and a user who may change reservations; the form shown on its reservations, and its dialogs answered.</summary>
    public abstract class Ui : IDisposable
    {
        protected readonly SemperServiceClient mServer = new SemperServiceClient();
        private readonly List<Form> mForms = new List<Form>();

        protected Ui()
        {
            SdlDB.DBServer = mServer;
            SdlCache.ActiveUserID = 7;
            mServer.UserOptions[7] = new List<ReplicateOptions> { ReplicateOptions.ReservationsChange };
            mServer.ActiveVenue = new SdlBase.LordaliaWCF.SdlVenueInfo { Name = "Hotel", CurrencySymbol = "R", VenueType = "Hotel", DefaultRateNameID = 1 };
            BookingComClient.Reports.Clear();
        }

        /// <summary>A guest saved on the service, as the service keeps it.</summary>
        protected SdlContact Guest(string pFirstname, string pLastname)
        {
            SdlContact lContact = new SdlContact { Firstname = pFirstname, Lastname = pLastname };
            mServer.SaveContact(ref lContact, 7);
            return mServer.Contacts.Last();
        }

        /// <summary>
        /// A reservation of room 1 from 5 to 7 March 2024 for one adult saved on the service; the
        /// first guest is the main guest. Gives it as the service keeps it.
        /// </summary>
        protected SdhReservation Reservation(int pID, params SdlContact[] pGuests)
        {
            SdhReservation lRes = new SdhReservation { ReservationID = pID, ProductID = 1, DateArrival = new DateTime(2024, 3, 5), DateDeparture = new DateTime(2024, 3, 7), Adults = 1, Remarks = "", ContactID = pGuests[0].ContactID };
            lRes.Contacts.AddRange(pGuests);
            mServer.SaveReservation(ref lRes, 7);
            return mServer.Reservations.Last();
        }

        /// <summary>The form on the reservation as the service loads it, shown.</summary>
        protected SuhReserSkin1 Open(int pReservationID, Action<string> pRefreshFunc = null, Action pResDebtorsRefreshFunc = null)
        {
            SuhReserSkin1 lForm = new SuhReserSkin1(mServer.LoadReservation(pReservationID), pRefreshFunc, pResDebtorsRefreshFunc, "Calendar");
            mForms.Add(lForm);
            lForm.Show();
            return lForm;
        }

        protected static T Get<T>(Control pParent, string pName) where T : Control
        {
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        protected static void SelectGuest(Form pForm, int pRow)
        {
            Get<DataGrid>(pForm, "GuestsDataGrid").CurrentCell = new DataGridCell(pRow, 2);
        }

        /// <summary>Closes the forms still open and waits until their reservations are released.</summary>
        public void Dispose()
        {
            mForms.Where(f => !f.IsDisposed).ToList().ForEach(f => f.Close());
            for (int i = 0; i < 100 && mServer.OpenReservations.Count > 0; i++)
            {
                Thread.Sleep(50);
            }
        }
    }
}
