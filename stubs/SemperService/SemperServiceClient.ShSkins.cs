// The service's methods that ShSkins calls (the reservation form and its group move and tax
// dialogs): loads by ID, the guest's transaction checks, the stay's charges, the open-reservation
// lock, taxes, look-ups and user rights. See SemperServiceClient.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using SdlBase.SemperWCF.Enums;
using SdlBase.SemperWCF.Structs;

namespace SdlBase.SemperWCF
{
    public partial class SemperServiceClient
    {
        /// <summary>A reservation open in a form, and the user who opened it.</summary>
        public class OpenReservationLock
        {
            public int ReservationID { get; set; }
            public int UserID { get; set; }
        }

        /// <summary>An availability update queued for the SRS: the room and the nights a saved reservation holds.</summary>
        public class SRSAvailability
        {
            public int ReservationID { get; set; }
            public int ProductID { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
        }

        public List<SdhTransaction> Transactions { get; } = new List<SdhTransaction>();
        public List<OpenReservationLock> OpenReservations { get; } = new List<OpenReservationLock>();
        public List<SRSAvailability> SRSAvailabilities { get; } = new List<SRSAvailability>();
        /// <summary>The look-ups by name (Users, Taxes, ReservationTypes, ReservationReasons, Referrals).</summary>
        public Dictionary<string, SdlLookup> Lookups { get; } = new Dictionary<string, SdlLookup>();
        /// <summary>The taxes chosen for each reservation.</summary>
        public Dictionary<int, List<int>> ReservationTaxIDs { get; } = new Dictionary<int, List<int>>();
        /// <summary>The options each user has the right to.</summary>
        public Dictionary<int, List<ReplicateOptions>> UserOptions { get; } = new Dictionary<int, List<ReplicateOptions>>();

        /// <summary>The guest's transactions on the reservation that are not cancelled, on any account (the callers pass -1).</summary>
        private List<SdhTransaction> contactTransactions(int pReservationID, int pContactID)
        {
            return Transactions.FindAll(t => t.ReservationID == pReservationID && t.ContactID == pContactID && !t.IsCancelled);
        }

        public SdhReservation LoadReservation(int pReservationID)
        {
            SdhReservation lRes = Reservations.Find(r => r.ReservationID == pReservationID);
            return lRes == null ? LoadReservation() : wire<SdhReservation>(lRes);
        }

        /// <summary>The reservation's transactions that are not cancelled.</summary>
        public List<SdhTransaction> LoadTransactions(int pReservationID)
        {
            return Transactions.FindAll(t => t.ReservationID == pReservationID && !t.IsCancelled).ConvertAll(wire<SdhTransaction>);
        }

        public string GetContactNameSurname(int pContactID)
        {
            SdlContact lContact = Contacts.Find(c => c.ContactID == pContactID);
            return lContact == null ? "" : SdlCache.DisplayName(lContact);
        }

        public string GetSpecialText(int pAccountID)
        {
            SdlAccount lAccount = Accounts.Find(a => a.accountID == pAccountID);
            return lAccount == null ? "" : lAccount.SpecialText ?? "";
        }

        public SdlLookup LoadLookup(string pName)
        {
            return Lookups.ContainsKey(pName) ? wire<SdlLookup>(Lookups[pName]) : new SdlLookup();
        }

        public bool MayExecuteOption(int pUserID, ReplicateOptions pOption)
        {
            return UserOptions.ContainsKey(pUserID) && UserOptions[pUserID].Contains(pOption);
        }

        /// <summary>
        /// Result is true when the guest has a charge kept on a credit card whose transaction is
        /// invoiced or posted, or a closed and posted transaction; MessageText says which.
        /// </summary>
        public ResponseStruct RetainCreditExistsOrClosedAndPostedTransaction(int pReservationID, int pContactID)
        {
            foreach (SdhTransaction lTrans in contactTransactions(pReservationID, pContactID))
            {
                SdhTransaction lCard = Transactions.Find(t => t.TransactionID == lTrans.RetainCreditTransactionID);
                if (lCard != null && (lCard.InvoiceID > 0 || lCard.IsPosted))
                {
                    return new ResponseStruct { Result = true, MessageText = "Transaction " + lTrans.TransactionID + " is kept on the credit card of transaction " + lCard.TransactionID + ", which is invoiced or posted." };
                }
                if (lTrans.IsClosed && lTrans.IsPosted)
                {
                    return new ResponseStruct { Result = true, MessageText = "Transaction " + lTrans.TransactionID + " is closed and posted." };
                }
            }
            return new ResponseStruct { Result = false, MessageText = "" };
        }

        public bool TransactionInvoicedOnBillAccount(int pReservationID, int pAccountID, int pContactID)
        {
            return contactTransactions(pReservationID, pContactID).Exists(t => t.InvoiceID > 0);
        }

        public bool CheckTransactionsExist(int pReservationID, int pAccountID, int pContactID)
        {
            return contactTransactions(pReservationID, pContactID).Count > 0;
        }

        public void CancelContactTransactions(int pReservationID, int pContactID, int pUserID)
        {
            foreach (SdhTransaction lTrans in contactTransactions(pReservationID, pContactID))
            {
                lTrans.IsCancelled = true;
                lTrans.CancelUserID = pUserID;
            }
        }

        /// <summary>Whether the guest has a night's charge on the reservation from pFrom on.</summary>
        public bool AccommodationChargeExist3(int pReservationID, DateTime pFrom, bool pIncludeCancelled, int pContactID)
        {
            return Transactions.Exists(t => t.ReservationID == pReservationID && t.ContactID == pContactID && t.IsAccommodation
                && t.DateEffective >= pFrom && (pIncludeCancelled || !t.IsCancelled));
        }

        /// <summary>Marks the reservation open by the user; RemoveReservation releases it.</summary>
        public void OpenReservation(int pReservationID, int pUserID)
        {
            lock (OpenReservations)
            {
                OpenReservations.Add(new OpenReservationLock { ReservationID = pReservationID, UserID = pUserID });
            }
        }

        public void RemoveReservation(int pReservationID, int pUserID)
        {
            lock (OpenReservations)
            {
                OpenReservations.RemoveAll(o => o.ReservationID == pReservationID && o.UserID == pUserID);
            }
        }

        public bool ReservationTaxIDsSelected(int pReservationID)
        {
            return LoadReservationTaxIDs(pReservationID).Count > 0;
        }

        public List<int> LoadReservationTaxIDs(int pReservationID)
        {
            return ReservationTaxIDs.ContainsKey(pReservationID) ? ReservationTaxIDs[pReservationID].ToList() : new List<int>();
        }

        public void SaveReservationTaxIDs(int pReservationID, List<int> pTaxIDs, int pUserID)
        {
            ReservationTaxIDs[pReservationID] = pTaxIDs.ToList();
        }

        public AutomateTransConsts AutomateVenueTransactions(SdhReservation pRes)
        {
            return ActiveVenue.AutomateTransactions;
        }

        public SdhTransactionGenerate LoadTransactionGenerate(int pTerminalNo)
        {
            return new SdhTransactionGenerate();
        }

        /// <summary>
        /// Makes the stay's charges: one for each night from arrival to departure that has none yet,
        /// at the room's rate for the night's month under the venue's default rate name, or 0 when
        /// no rate is set. A group's master folio whose group charges to master charges the group's
        /// other reservations too. The charges are saved when pSave. Gives the new charges.
        /// </summary>
        public List<SdhTransaction> ChargeReservation2(ref SdhTransactionGenerate pGenerate, SdhReservation pRes, bool pSave, int pUserID, bool pNoLongStay)
        {
            List<SdhReservation> lReses = new List<SdhReservation> { pRes };
            if (pRes.ChargeMaster && pRes.ReservationID == pRes.GroupReservationFolio)
            {
                lReses.AddRange(Reservations.FindAll(r => r.GroupReservationFolio == pRes.GroupReservationFolio && r.ReservationID != pRes.ReservationID));
            }
            List<SdhTransaction> lNew = new List<SdhTransaction>();
            foreach (SdhReservation lRes in lReses)
            {
                for (DateTime lNight = lRes.DateArrival.Date; lNight < lRes.DateDeparture.Date; lNight = lNight.AddDays(1))
                {
                    if (Transactions.Exists(t => (t.ReservationID == lRes.ReservationID || t.OriginalReservationID == lRes.ReservationID) && t.IsAccommodation && !t.IsCancelled && t.DateEffective.Date == lNight))
                    {
                        continue;
                    }
                    ProductMonthRate lRate = MonthRates.Find(m => m.ProductID == lRes.ProductID && m.RateNameID == ActiveVenue.DefaultRateNameID && m.MonthVal == lNight.Month && m.YearVal == lNight.Year);
                    SdhTransaction lTrans = new SdhTransaction
                    {
                        ReservationID = lRes.ReservationID, ContactID = lRes.ContactID, ProductID = lRes.ProductID, DateEffective = lNight,
                        Amount = lRate == null ? 0 : lRate.Unit, IsAccommodation = true
                    };
                    if (pSave)
                    {
                        save(Transactions, lTrans, t => t.TransactionID, (t, id) => t.TransactionID = id);
                    }
                    lNew.Add(wire<SdhTransaction>(lTrans));
                }
            }
            return lNew;
        }

        /// <summary>Moves the transaction to another reservation, keeping the one it came from.</summary>
        public bool TransferTransactions(int pTransactionID, int pToReservationID, int pUserID)
        {
            SdhTransaction lTrans = Transactions.Find(t => t.TransactionID == pTransactionID);
            if (lTrans == null) { return false; }
            if (lTrans.ReservationID != pToReservationID)
            {
                lTrans.OriginalReservationID = lTrans.ReservationID;
                lTrans.ReservationID = pToReservationID;
            }
            return true;
        }

        /// <summary>Queues the room and nights of the saved reservation for the SRS availability update.</summary>
        public void AddSRSAvailability(int pReservationID)
        {
            SdhReservation lRes = Reservations.Find(r => r.ReservationID == pReservationID);
            if (lRes != null)
            {
                SRSAvailabilities.Add(new SRSAvailability { ReservationID = pReservationID, ProductID = lRes.ProductID, DateFrom = lRes.DateArrival, DateTo = lRes.DateDeparture });
            }
        }
    }
}
