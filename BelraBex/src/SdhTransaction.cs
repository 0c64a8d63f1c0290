using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using BelraBex.Enums;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// One row of SdTransactions: a charge, payment, expense, discount, gratuity or refund on a POS
    /// tab, a reservation or an account. IDs of zero or below mean "none" and are stored as NULL;
    /// a text is "" when there is none (null is held as "").
    /// A cancelled row points at its reversing row through Cancel_TransactionID and the other way
    /// round, so both drop out of the live lines; edits, cancels and transfers are written to
    /// SdTransactionLog with their reason.
    /// </summary>
    public class SdhTransaction
    {
        public enum UpdateType { PaymentType }

        private static readonly SdlColumns mRow = new SdlColumns(typeof(SdhTransaction), "SdTransactions", false, "TransactionID", "TransactionType", "Amount",
            "UnitPrice", "AmountInclLevies", "CostPrice", "CashChangeAmount", "PromotionalValue", "Quantity", "Tax1", "Tax1ID", "Tax1Perc", "TaxLabel",
            "IsLongStay", "Comments", "POSComment", "PaymentTypeID", "PaymentDeviceID", "CreditCardReference", "ExpenseTypeID", "IsExpense", "IsCashSale",
            "LevyID", "ProductID", "CategoryID", "SubCategoryID", "Barcode", "PosTabID", "POSTerminalID", "TerminalID", "DateEffective", "DateCreated",
            "UserID", "IsPOSPrinted", "IsPOSDouble", "Tip_UserID", "Tip_AccountID", "ChargedByUserID", "RateNameID", "PackageID", "ReturnedType",
            "ReturnedDate", "ReturnedReason", "StorageAreaID", "SalesDepartmentID", "Room_ProductID", "Modifier_TransactionID", "ModifierExpenseTranID",
            "ModifierRuleID", "POSRateRuleID", "POSRateRuleLinkID", "PosRateRuleApplied", "HasBeenPlated", "StockUpdated", "StockExcluded",
            "OriginalReservationID", "ReservationID", "AccountID", "ContactID", "Cancel_TransactionID") { NullBelowOne = true };

        private string mTaxLabel, mComments, mPOSComment, mCreditCardReference, mBarcode, mPOSTerminalID, mTerminalID, mReturnedReason;

        public int TransactionID { get; set; }
        public TransactionTypes TransactionType { get; set; }
        public decimal Amount { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal AmountInclLevies { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CashChangeAmount { get; set; }
        public decimal PromotionalValue { get; set; }
        public short Quantity { get; set; }
        public decimal Tax1 { get; set; }
        public int Tax1ID { get; set; }
        public decimal Tax1Perc { get; set; }
        public string TaxLabel { get { return mTaxLabel; } set { mTaxLabel = value ?? ""; } }
        public bool IsLongStay { get; set; }
        public string Comments { get { return mComments; } set { mComments = value ?? ""; } }
        public string POSComment { get { return mPOSComment; } set { mPOSComment = value ?? ""; } }
        public int PaymentTypeID { get; set; }
        public int PaymentDeviceID { get; set; }
        public string CreditCardReference { get { return mCreditCardReference; } set { mCreditCardReference = value ?? ""; } }
        public int ExpenseTypeID { get; set; }
        public bool IsExpense { get; set; }
        public bool IsCashSale { get; set; }
        public int LevyID { get; set; }
        public int ProductID { get; set; }
        public int CategoryID { get; set; }
        public int SubCategoryID { get; set; }
        public string Barcode { get { return mBarcode; } set { mBarcode = value ?? ""; } }
        public int PosTabID { get; set; }
        public string POSTerminalID { get { return mPOSTerminalID; } set { mPOSTerminalID = value ?? ""; } }
        public string TerminalID { get { return mTerminalID; } set { mTerminalID = value ?? ""; } }
        public DateTime DateEffective { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>The user the row is booked under.</summary>
        public int UserID { get; set; }
        public bool IsPOSPrinted { get; set; }
        public bool IsPOSDouble { get; set; }
        public int Tip_UserID { get; set; }
        public int Tip_AccountID { get; set; }
        public int ChargedByUserID { get; set; }
        public int RateNameID { get; set; }
        public int PackageID { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public DateTime ReturnedDate { get; set; }
        public string ReturnedReason { get { return mReturnedReason; } set { mReturnedReason = value ?? ""; } }
        public int StorageAreaID { get; set; }
        public int SalesDepartmentID { get; set; }
        /// <summary>On a POS line, the reservation the line is to go to.</summary>
        public int Room_ProductID { get; set; }
        public int Modifier_TransactionID { get; set; }
        public int ModifierExpenseTranID { get; set; }
        public int ModifierRuleID { get; set; }
        public int POSRateRuleID { get; set; }
        public int POSRateRuleLinkID { get; set; }
        public bool PosRateRuleApplied { get; set; }
        public bool HasBeenPlated { get; set; }
        public bool StockUpdated { get; set; }
        public bool StockExcluded { get; set; }
        public int OriginalReservationID { get; set; }
        public int ReservationID { get; set; }
        public int AccountID { get; set; }
        public int ContactID { get; set; }
        public int Cancel_TransactionID { get; set; }

        public SdhTransaction() : this(TransactionTypes.Generic)
        {
        }

        public SdhTransaction(TransactionTypes pType)
        {
            Initialise(pType);
        }

        /// <summary>
        /// Resets the transaction to a new one of the type: no IDs (-1, so a save inserts a row),
        /// empty texts, quantity 1, a normal (not returned) line dated now.
        /// </summary>
        public void Initialise(TransactionTypes pType)
        {
            foreach (PropertyInfo _property in typeof(SdhTransaction).GetProperties())
            {
                Type _type = _property.PropertyType;
                _property.SetValue(this, _type == typeof(int) ? -1 : _type == typeof(string) ? "" : Activator.CreateInstance(_type));
            }
            TransactionID = -1;
            TransactionType = pType;
            Quantity = 1;
            ReturnedType = ReturnedTypes.Normal;
            ReturnedDate = SqlDateTime.MinValue.Value;
            DateEffective = DateCreated = DateTime.Now;
        }

        public bool Load(int pTransactionID)
        {
            return mRow.Load(this, pTransactionID);
        }

        /// <summary>
        /// The transactions that pWhere (with its WHERE) selects, at most pTop of them when pTop is
        /// above 0, read on pDatabase or on a connection of their own when it is null.
        /// </summary>
        public List<SdhTransaction> LoadTransactions(string pWhere, int pTop, IDatabase pDatabase)
        {
            try
            {
                return mRow.LoadAll<SdhTransaction>(pWhere, null, pTop, pDatabase);
            }
            catch (Exception e)
            {
                throw new Exception("Could not load the transactions", e);
            }
        }

        /// <summary>
        /// Inserts the transaction as a new row and gives it its new TransactionID. The account,
        /// reservation, product and payment type given (above 0) replace those it holds; the row is
        /// booked under pActiveUserID. A unit price not set is the amount over the quantity.
        /// </summary>
        public bool SaveNew(int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {
            if (pAccountID > 0) AccountID = pAccountID;
            if (pResID > 0) ReservationID = pResID;
            if (pProductID > 0) ProductID = pProductID;
            if (pPaymentID > 0) PaymentTypeID = pPaymentID;
            IsCashSale = pIsCashSale;
            UserID = pActiveUserID;
            DateCreated = DateTime.Now;
            if (UnitPrice == 0 && Quantity != 0)
                UnitPrice = Amount / Quantity;
            TransactionID = -1;
            return mRow.Save(this);
        }

        /// <summary>Saves a refund: a new expense row paid out of the till.</summary>
        public bool SaveNewRefund(int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {
            IsExpense = true;
            return SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
        }

        /// <summary>
        /// Writes the transaction's values over its row. With pWriteLog the reason is logged with
        /// the user and the supervisor who allowed it; callers that log the change themselves pass false.
        /// </summary>
        public bool EditTransaction(string pReason, int pActiveUserID, bool pWriteLog = true, int pSupervisorUserID = -1)
        {
            if (TransactionID <= 0)
                return false;
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    if (!mRow.Save(this, database))
                        return false;
                    if (pWriteLog)
                        log(database, new List<int> { TransactionID }, pReason, pActiveUserID, pSupervisorUserID);
                    return true;
                }
            }
            catch (Exception e)
            {
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.SaveError);
                return false;
            }
        }

        /// <summary>
        /// Cancels the line: a reversing row (the amounts negated) is saved under pActiveUserID, the
        /// two rows point at each other through Cancel_TransactionID, the line's own values (stock
        /// flags, charged-by user) are saved with it and the reason is logged. A line already
        /// cancelled is refused: false, nothing saved.
        /// </summary>
        public bool CancelTransaction(string pReason, int pActiveUserID, int pSupervisorUserID = -1)
        {
            if (SBase.Utils.CountRows("SdTransactions", TransactionID, "WHERE TransactionID=@TransactionID AND Cancel_TransactionID IS NOT NULL", "@TransactionID") > 0)
                return false;
            SdhTransaction _reversal = (SdhTransaction)MemberwiseClone();
            _reversal.Amount = -Amount;
            _reversal.UnitPrice = -UnitPrice;
            _reversal.AmountInclLevies = -AmountInclLevies;
            _reversal.Tax1 = -Tax1;
            _reversal.Cancel_TransactionID = TransactionID;
            if (!_reversal.SaveNew(-1, -1, -1, -1, IsCashSale, pActiveUserID))
                return false;
            Cancel_TransactionID = _reversal.TransactionID;
            return EditTransaction(pReason, pActiveUserID, true, pSupervisorUserID);
        }

        /// <summary>Cancels the live modifier expense rows of a line and returns them.</summary>
        public static List<SdhTransaction> CancelModifierExpenseTransaction(int pModifierTransactionID, string pReason, int pActiveUserID)
        {
            List<SdhTransaction> _transactions = mRow.LoadAll<SdhTransaction>("WHERE Cancel_TransactionID IS NULL AND ModifierExpenseTranID=@Value", pModifierTransactionID);
            foreach (SdhTransaction _transaction in _transactions)
                _transaction.CancelTransaction(pReason, pActiveUserID);
            return _transactions;
        }

        /// <summary>
        /// Allocates the lines to a reservation (folio "Conf" or "Acc") with a contact or an
        /// account. The lines stay on their tab, or move
        /// to pPosTabID when it is above 0; pIsTransferred marks them as moved on.
        /// </summary>
        public static bool TransferPOSTrans(List<int> pTransactionIDs, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pIsTransferred, int pPosTabID, string pFolioTag)
        {
            return transfer(pTransactionIDs, pContactID, pAccountID, pResID, pActiveUserID, pIsTransferred, false, pPosTabID, pFolioTag);
        }

        /// <summary>Allocates the lines to a debtor account; pIsPrePaid marks them as paid in advance.</summary>
        public static bool TransferToAccount(List<int> pTransactionIDs, int pAccountID, int pActiveUserID, bool pIsTransferred, bool pIsPrePaid, int pPosTabID, string pFolioTag)
        {
            return transfer(pTransactionIDs, -1, pAccountID, -1, pActiveUserID, pIsTransferred, pIsPrePaid, pPosTabID, pFolioTag);
        }

        /// <summary>Allocates one line to a reservation.</summary>
        public static bool TransferToReservation(int pTransactionID, int pResID, int pActiveUserID)
        {
            return transfer(new List<int> { pTransactionID }, -1, -1, pResID, pActiveUserID, false, false, -1, "");
        }

        /// <summary>
        /// Gives a transaction another payment type, with that type's description as its comments.
        /// </summary>
        public static bool UpdateID(UpdateType pType, int pTransactionID, int pNewID, int pOriginalReservationID)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("UPDATE SdTransactions SET PaymentTypeID=@ID,Comments=@Comments WHERE TransactionID=@TransactionID", null);
                    database.AddParameter("@ID", DbType.Int32, pNewID, ParameterDirection.Input);
                    database.AddParameter("@Comments", DbType.String, SdlCache.GetPaymentTypeDescription(pNewID), ParameterDirection.Input);
                    database.AddParameter("@TransactionID", DbType.Int32, pTransactionID, ParameterDirection.Input);
                    return database.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not update the transaction's " + pType.ToString(), e);
            }
        }

        /// <summary>
        /// Books a tip keyed in on a card device with the payment: a gratuity row on the payment's
        /// tab and card, to the user the payment is booked under, taxed as the gratuity expense type says.
        /// </summary>
        public static bool AddGratuity(SdhTransaction pPayment, decimal pAmount)
        {
            SdhTransaction _gratuity = new SdhTransaction(TransactionTypes.ChargedExpense);
            _gratuity.ExpenseTypeID = (int)ExpenseTypes.Gratuity;
            _gratuity.Comments = SdlCache.GetExpenseTypeDescription(_gratuity.ExpenseTypeID);
            _gratuity.Amount = pAmount;
            _gratuity.PosTabID = pPayment.PosTabID;
            _gratuity.POSTerminalID = pPayment.POSTerminalID;
            _gratuity.CreditCardReference = pPayment.CreditCardReference;
            _gratuity.IsPOSPrinted = true;
            _gratuity.Tip_UserID = pPayment.UserID;
            List<TaxInfo> _taxes = SdlCache.GetExpenseTaxInfos(_gratuity.ExpenseTypeID);
            if (_taxes.Count > 0 && _taxes[0].mIsActive)
            {
                _gratuity.Tax1ID = _taxes[0].mTaxID;
                _gratuity.Tax1 = SdlCache.CalculateTax(pAmount, _taxes[0].mTaxID);
                _gratuity.Tax1Perc = _taxes[0].mPercentage;
            }
            return _gratuity.SaveNew(-1, -1, -1, -1, true, pPayment.UserID);
        }

        /// <summary>Sets the printed flag of a tab's live lines that are not products (payments, expenses, discounts).</summary>
        public static void UpdatePOSPrinted(int pPosTabID, bool pPrinted)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("UPDATE SdTransactions SET IsPOSPrinted=@Printed WHERE PosTabID=@PosTabID AND ProductID IS NULL AND Cancel_TransactionID IS NULL", null);
                    database.AddParameter("@Printed", DbType.Boolean, pPrinted, ParameterDirection.Input);
                    database.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    database.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not update the tab's printed flags", e);
            }
        }

        /// <summary>The reservation's live payments, in the order they were made.</summary>
        public static List<SdhTransaction> getAllPaymentTransaction(SdhReservation pReservation)
        {
            return mRow.LoadAll<SdhTransaction>("WHERE ReservationID=@Value AND PaymentTypeID IS NOT NULL AND Cancel_TransactionID IS NULL ORDER BY DateCreated,TransactionID", pReservation.ReservationID);
        }

        /// <summary>
        /// Saves the transaction as a new one of its reservation (and its account, when it has one)
        /// under the user, effective at pDate and keeping the date it was made; pIsPrePaid marks it
        /// as paid before the stay.
        /// </summary>
        public bool SaveResTran(int pUserID, DateTime pDate, bool pIsPrePaid)
        {
            DateTime _created = DateCreated;
            DateEffective = pDate;
            if (!SaveNew(-1, -1, -1, -1, false, pUserID))
                return false;
            DateCreated = _created;
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("UPDATE SdTransactions SET DateCreated=@DateCreated,IsPrePaid=@IsPrePaid WHERE TransactionID=@TransactionID", null);
                database.AddParameter("@DateCreated", DbType.DateTime, DateCreated, ParameterDirection.Input);
                database.AddParameter("@IsPrePaid", DbType.Boolean, pIsPrePaid, ParameterDirection.Input);
                database.AddParameter("@TransactionID", DbType.Int32, TransactionID, ParameterDirection.Input);
                return database.ExecuteNonQuery() > 0;
            }
        }

        private static bool transfer(List<int> pTransactionIDs, int pContactID, int pAccountID, int pResID, int pActiveUserID, bool pIsTransferred, bool pIsPrePaid, int pPosTabID, string pFolioTag)
        {
            if (pTransactionIDs == null || pTransactionIDs.Count == 0)
                return false;
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    createCommand(database, "UPDATE SdTransactions SET ReservationID=@ReservationID,AccountID=@AccountID,ContactID=@ContactID,IsTransferred=@IsTransferred," +
                        "IsPrePaid=@IsPrePaid,FolioTag=@FolioTag,PosTabID=ISNULL(@PosTabID,PosTabID)", pTransactionIDs);
                    database.AddParameter("@ReservationID", DbType.Int32, idParameter(pResID), ParameterDirection.Input);
                    database.AddParameter("@AccountID", DbType.Int32, idParameter(pAccountID), ParameterDirection.Input);
                    database.AddParameter("@IsTransferred", DbType.Boolean, pIsTransferred, ParameterDirection.Input);
                    database.AddParameter("@IsPrePaid", DbType.Boolean, pIsPrePaid, ParameterDirection.Input);
                    database.AddParameter("@FolioTag", DbType.String, SBase.Utils.SQLStringPar(pFolioTag, true), ParameterDirection.Input);
                    database.AddParameter("@ContactID", DbType.Int32, idParameter(pContactID), ParameterDirection.Input);
                    database.AddParameter("@PosTabID", DbType.Int32, idParameter(pPosTabID), ParameterDirection.Input);
                    bool _moved = database.ExecuteNonQuery() > 0;
                    log(database, pTransactionIDs, pResID > 0 ? "Transferred to reservation " + pResID.ToString() : "Transferred to account " + pAccountID.ToString(), pActiveUserID, -1);
                    return _moved;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not transfer the transactions", e);
            }
        }

        private static void log(IDatabase pDatabase, List<int> pTransactionIDs, string pReason, int pUserID, int pSupervisorUserID)
        {
            createCommand(pDatabase, "INSERT INTO SdTransactionLog (TransactionID,UserID,SupervisorUserID,DateCreated,Reason) SELECT TransactionID,@UserID,@SupervisorUserID,@DateCreated,@Reason FROM SdTransactions", pTransactionIDs);
            pDatabase.AddParameter("@UserID", DbType.Int32, idParameter(pUserID), ParameterDirection.Input);
            pDatabase.AddParameter("@SupervisorUserID", DbType.Int32, idParameter(pSupervisorUserID), ParameterDirection.Input);
            pDatabase.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now, ParameterDirection.Input);
            pDatabase.AddParameter("@Reason", DbType.String, pReason ?? "", ParameterDirection.Input);
            pDatabase.ExecuteNonQuery();
        }

        // Creates the command of pSQL on the transactions with the IDs, given as its parameters @ID0, @ID1 ...
        private static void createCommand(IDatabase pDatabase, string pSQL, List<int> pTransactionIDs)
        {
            pDatabase.CreateCommand(pSQL + " WHERE TransactionID IN (@ID" + string.Join(",@ID", Enumerable.Range(0, pTransactionIDs.Count)) + ")", null);
            for (int i = 0; i < pTransactionIDs.Count; i++)
                pDatabase.AddParameter("@ID" + i.ToString(), DbType.Int32, pTransactionIDs[i], ParameterDirection.Input);
        }

        private static object idParameter(int pID)
        {
            return pID > 0 ? (object)pID : DBNull.Value;
        }
    }
}
