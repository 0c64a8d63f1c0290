// The service's methods that DorraVan.HtmlDocuments calls (guest documents as HTML). They answer with the
// fuller LordaliaWCF records, which extend the SemperWCF ones the store holds. See
// SemperServiceClient.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace SdlBase.SemperWCF
{
    public partial class SemperServiceClient
    {
        public List<LordaliaWCF.SdlImage> Images { get; } = new List<LordaliaWCF.SdlImage>();
        public List<LordaliaWCF.SdlReservationStatus> ReservationStatuses { get; } = new List<LordaliaWCF.SdlReservationStatus>();

        public List<LordaliaWCF.SdlReservationStatus> LoadAllReservationStatuses() { return ReservationStatuses.ToList(); }

        /// <summary>A new copy of the stored image, as the service sends each caller its own.</summary>
        public LordaliaWCF.SdlImage LoadImage(int pImageID)
        {
            LordaliaWCF.SdlImage lImage = Images.Find(i => i.ImageID == pImageID);
            return lImage == null ? null : new LordaliaWCF.SdlImage { ImageID = lImage.ImageID, Image = new System.Drawing.Bitmap(lImage.Image) };
        }

        /// <summary>The contact with this id; another id (-1) gives a blank placeholder.</summary>
        public LordaliaWCF.SdlContact LoadContact(int pContactID)
        {
            SdlContact lContact = Contacts.Find(c => c.ContactID == pContactID);
            return lContact == null ? new LordaliaWCF.SdlContact { ContactID = -1, AddressPostalAddress = "" } : wire<LordaliaWCF.SdlContact>(lContact);
        }

        /// <summary>The account with this id; another id (-1) gives a blank placeholder.</summary>
        public LordaliaWCF.SdlAccount LoadAccount(int pAccountID)
        {
            return wire<LordaliaWCF.SdlAccount>(Accounts.Find(a => a.accountID == pAccountID)) ?? new LordaliaWCF.SdlAccount { accountID = -1, AddressPostalAddress = "" };
        }

        /// <summary>A new invoice record, which LoadInvoice1 fills.</summary>
        public LordaliaWCF.SdhInvoice LoadInvoice() { return new LordaliaWCF.SdhInvoice(); }

        /// <summary>Fills pInvoice from the invoice pInvoiceID in SdInvoices; false when there is none.</summary>
        public bool LoadInvoice1(ref LordaliaWCF.SdhInvoice pInvoice, int pInvoiceID)
        {
            using (IDatabase lDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                lDatabase.CreateCommand("SELECT IssueDate FROM SdInvoices WHERE InvoiceID=@InvoiceID");
                lDatabase.AddParameter("@InvoiceID", DbType.Int32, pInvoiceID, ParameterDirection.Input);
                using (DbDataReader lReader = lDatabase.ExecuteReader())
                {
                    if (!lReader.Read()) { return false; }
                    pInvoice.IssueDate = lDatabase.SQLGetDateTime(lReader, 0);
                    return true;
                }
            }
        }

        /// <summary>The reservations of a group folio; null for a single booking, which has none.</summary>
        public List<LordaliaWCF.SdhReservation> GetGroupReservations(int pGroupReservationFolio)
        {
            if (pGroupReservationFolio <= 0) { return null; }
            return Reservations.FindAll(r => r.ReservationID == pGroupReservationFolio || r.GroupReservationFolio == pGroupReservationFolio).ConvertAll(wire<LordaliaWCF.SdhReservation>);
        }

        public LordaliaWCF.SdhTransactionLayout LoadTransactionLayout(LordaliaWCF.Enums.TransactionViewConsts pView, LordaliaWCF.SdhReservation pRes,
            List<LordaliaWCF.SdhTransaction> pTrans, LordaliaWCF.Enums.HTMLDocType pDocType, bool pDoSort)
        {
            return new LordaliaWCF.SdhTransactionLayout { Transactions = transDispInfos(pTrans, pDoSort) };
        }

        public LordaliaWCF.ConfTransactionLayout LoadConfTransactionLayout(LordaliaWCF.Enums.TransactionViewConsts pView, LordaliaWCF.SdhReservation pRes,
            List<LordaliaWCF.SdhTransaction> pTrans, LordaliaWCF.Enums.HTMLDocType pDocType, bool pDoSort)
        {
            return new LordaliaWCF.ConfTransactionLayout { Transactions = transDispInfos(pTrans, pDoSort) };
        }

        /// <summary>
        /// The display rows of the transactions: the charges (products and levies), then the
        /// payments and expenses, each in date order when pDoSort is set (payments by bank date).
        /// A row's unit price is its amount over its quantity; payments keep their negative amounts.
        /// </summary>
        private static List<SdhTransaction.sTransDispInfo> transDispInfos(List<LordaliaWCF.SdhTransaction> pTrans, bool pDoSort)
        {
            IEnumerable<LordaliaWCF.SdhTransaction> lTrans = pTrans ?? new List<LordaliaWCF.SdhTransaction>();
            if (pDoSort)
            {
                lTrans = lTrans.OrderBy(t => t.PaymentTypeID > 0 ? t.BankDate : t.DateEffective);
            }
            return lTrans.OrderBy(t => t.ProductID > 0 || t.LevyID > 0 ? 0 : 1).Select(t => new SdhTransaction.sTransDispInfo
            {
                mProductID = t.ProductID, mLevyID = t.LevyID, mPaymentTypeID = t.PaymentTypeID, mExpenseTypeID = t.ExpenseTypeID,
                mReservationID = t.ReservationID, mOriginalReservationID = t.OriginalReservationID,
                mDateEffectiveShort = t.DateEffective.ToShortDateString(), mBankDateShort = t.BankDate.ToShortDateString(),
                mDescription = t.Description, mQuantity = t.Quantity, mUnitPrice = t.Quantity == 0 ? t.Amount : t.Amount / t.Quantity,
                mTax = t.Tax, mAmount = t.Amount, mPackageID = t.PackageID, mRateNameID = t.RateNameID
            }).ToList();
        }
    }
}
