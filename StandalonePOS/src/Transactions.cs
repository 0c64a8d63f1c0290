/*
 * Reads, charges, edits, voids and transfers point-of-sale tab lines kept in the SdTransactions
 * table. GetTransactions turns a tab's rows into display Transaction objects. It also adds
 * text-only rows with id -2 for modifier and separator lines, and negated allocation rows with id
 * -1. New rows pass through SaveNewTransaction, which first charges a socket-connected card device
 * when the row has both a device and a payment type. Edits, voids and refunds call
 * SdhTransaction's own EditTransaction, CancelTransaction or SaveNewRefund. Several writers call
 * SetChargedByUserID first to attribute the line, and voids, edits and returns put stock back on
 * hand (recipes through UpdateRecipeStockOnHand) or log it as a loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;
using BelraBex.Enums;
using System.Data.SqlTypes;

namespace StandalonePOS
{
    /// <summary>
    /// Has no instance state: every member is static or a nested type. Each method that queries
    /// directly opens and disposes its own handler from DatabaseHandler.GetDatabaseHandler, so
    /// calls share nothing but the database and the SdlCache lookups.
    /// </summary>
    public class Transactions
    {

        /// <summary>
        /// Request passed by value to ChargePOSTransactionProduct, which rewrites Price on its own
        /// copy. ModifierList and Trans are list references, so modifier prices that method zeroes
        /// also change the caller's list.
        /// </summary>
        public struct POSProductChargeStruct
        {
            public bool ChargeAsDouble;
            public int PosRateRuleID;
            /// <summary>
            /// Zero or below is charged as 1; with ChargeAsDouble the stored quantity is doubled,
            /// after halving first for the second-half-price rule.
            /// </summary>
            public int Qty;
            /// <summary>
            /// Becomes the row's Amount as it stands, not multiplied by Qty. It is doubled for
            /// ChargeAsDouble, swapped for the staff amount when TableAccountID is positive, and
            /// negated for any ReturnedType other than Normal.
            /// </summary>
            public decimal Price;
            public int PosTabID;
            public int TableAccountID;
            /// <summary>
            /// Only touched when Price is zero: positive modifier prices are reset to 0 in place.
            /// After a successful save the list is echoed back in POSChargeResponse.ModifierList.
            /// </summary>
            public List<ModifierDetailsStruct> ModifierList;
            public int ProductID;
            public int CategoryID;
            public int ModifierID;
            public string Barcode;
            public int POSRateRuleLinkID;
            public int ModifierProdID;
            public int ModifierTranID;
            public int RoomProductID;
            public int ActiveUserID;
            /// <summary>
            /// Extra rows saved after the main line, each stamped with the main row's id in
            /// ModifierExpenseTranID and saved under ActiveUserID.
            /// </summary>
            public List<SdhTransaction> Trans;
            public SdhProduct Product;
            public int StorageAreaID;
            /// <summary>
            /// Supplies RateNameID, which falls back to the venue default when not positive, and
            /// the TerminalNo stored as POSTerminalID.
            /// </summary>
            public Terminal.POSTerminal Terminal;
            public string TranComment;
            public int SubCategoryID;
            public int PosTabTypeID; 
            public string AddedComment;
            /// <summary>
            /// Any value other than Normal negates the amount and sets ReturnedDate to now; Expire
            /// also appends " (E)" to the text and copies Price into CostPrice.
            /// </summary>
            public ReturnedTypes ReturnedType;
            public bool RateRuleApplied;
        }

        /// <summary>
        /// One entry for UpdatePOSTransProcessMessage: the TransactionID whose ProcessMessage
        /// column is overwritten with Message.
        /// </summary>
        public struct POSProccessMessageStruct
        {
            public int TransactionID;
            public string Message;
        }

        /// <summary>
        /// Sends one batch of three SELECTs and reads the result sets in order: the tab's live
        /// lines, then sums allocated to reservations, then sums allocated to accounts.
        /// pClosedTable swaps in a wider second query. A non-empty pSeparatorText inserts that text
        /// after the point where the running row count matches one of the tab's SeparatorIndexes.
        /// </summary>
        public static List<Transaction> GetTransactions(int pPosTabID, bool pClosedTable, string pSeparatorText)
        {
            List<Transaction> list = new List<Transaction>();

            // Resolved once and pasted into all three SELECTs as the source of account names.
            string shrAccountTableName = SdlCache.GetSharedTableName("SdAccounts");

            // Loaded only when separators are wanted; otherwise stTab stays unloaded and
            // SeparatorIndexes is never read.
            SdhPosTab stTab = new SdhPosTab();

            if (!string.IsNullOrEmpty(pSeparatorText))
                stTab.Load(pPosTabID);

            // Column order here fixes the ordinals read below (Quantity 2, Amount 4, TransactionID
            // 5, POSComment 7 through ReturnedType 21 and PosRateRuleApplied 22), so adding or
            // moving a column shifts every later index. ProcessMessage is selected at 17 and again
            // at 20, and 20 is the copy that is read.
            string sql = " SELECT Comments " +
                            ",(SELECT ProductID FROM SdReservations (NOLOCK) WHERE ReservationId = Room_ProductID) AS ProductID " +
                            ",Quantity " +
                            ",UnitPrice " +
                            ",Amount " +
                            ",TransactionID " +
                            ",IsPOSPrinted " +
                            ",POSComment " +
                            ",DateCreated " +
                            ",(SELECT SellingOptions FROM SdlProducts P (NOLOCK) WHERE P.ProductID=SdTransactions.ProductID) "+
                            " AS SellingOptions " +
                            ",ReservationID " +
                            ",LevyID " +
                            ",CategoryID " +                            
                            ",HasBeenPlated " +
                            ",Modifier_TransactionID " +
                            ",(SELECT PT.PlateControl FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=SdTransactions.CategoryID) AS PlateControlled "+                            
                            ",PosRateRuleID "+
                            ",ProcessMessage " +
                            ",PaymentTypeID " +   
                            ",ExpenseTypeID "+
                            ",ProcessMessage "+
                            ",ReturnedType "+
                            ",PosRateRuleApplied "+
                        "FROM SdTransactions (NOLOCK) WHERE PosTabID=@PosTabID AND Cancel_TransactionID IS NULL " +
                        "ORDER BY DateCreated";

            // For a closed tab, the reservation query also matches rows when the tab itself has an
            // ExternalReservationID. It also looks up the account name when the tab has an
            // ExternalAccountID, and adds the tab name as column 5, which pushes
            // PosRateRuleApplied to column 6.
            if (pClosedTable)
            {
                sql += " " +
                "SELECT AccountID " +
                    ",ReservationID " +
                    ",SUM(UnitPrice) " +
                    ",SUM(Amount) " +
                    ",(CASE WHEN SdTransactions.AccountID IS NOT NULL OR (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL)) "+
                    " THEN (SELECT A.Name FROM " +shrAccountTableName+ " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID) END) AS AccountName " +
                    ",(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID)  AS PosTabName "+  
                    ",PosRateRuleApplied " +
                    "FROM SdTransactions (NOLOCK) WHERE (ReservationID IS NOT NULL OR ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL)) AND PosTabID=@PosTabID "+
                    "AND IsTransferred="+DatabaseHandler.SQLBoolean(false) + " AND Cancel_TransactionID IS NULL GROUP BY ReservationID,AccountID,PosRateRuleApplied";
            }
            else
            {
                // For an open tab only rows with their own ReservationID count, and
                // PosRateRuleApplied sits at column 5. Both variants group by reservation, account
                // and rule flag, giving one allocation row per combination.
                sql += " " +
                "SELECT AccountID " +
                    ",ReservationID " +
                    ",SUM(UnitPrice) " +
                    ",SUM(Amount) " +
                    ",(CASE WHEN SdTransactions.AccountID IS NOT NULL THEN (SELECT A.Name FROM "+shrAccountTableName+
                    " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID) END) AS AccountName " +
                    ",PosRateRuleApplied " +
                    "FROM SdTransactions (NOLOCK) WHERE ReservationID IS NOT NULL AND PosTabID=@PosTabID "+
                    "AND IsTransferred="+DatabaseHandler.SQLBoolean(false)+" AND Cancel_TransactionID IS NULL GROUP BY ReservationID,AccountID,PosRateRuleApplied";
            }

            /* Allocations to Accounts */
            sql += " " +
                "SELECT (SELECT A.Name FROM "+shrAccountTableName+" A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID) " +
                    ",SUM(UnitPrice) " +
                    ",SUM(Amount) " +
                    ",(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID)  AS PosTabName " +
                    ",(SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) " +
                    ",PosRateRuleApplied " +
                    "FROM SdTransactions (NOLOCK) WHERE (ReservationID IS NULL AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NULL)) "+
                    "AND (AccountID IS NOT NULL OR ((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL)) AND PosTabID=@PosTabID " +
                    "AND IsTransferred="+DatabaseHandler.SQLBoolean(false)+" AND Cancel_TransactionID IS NULL AND ((SELECT SdPosTabs.CNOrigPosTabID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NULL) " +
                    "GROUP BY AccountID,PosRateRuleApplied";

            // The single @PosTabID parameter serves every reference to it in all three statements.
            using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
            {
                idb.CreateCommand(sql);
                idb.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);

                using (DbDataReader dr = idb.ExecuteReader())
                {           
                    // Every live row is mapped, levy rows included; levy rows are dropped just
                    // below.
                    while (dr.Read())
                    {
                        Transaction tran = new Transaction();

                        tran.Description = idb.SQLGetString(dr, 0);
                        tran.Quantity = dr.GetInt16(2);
                        tran.TransactionID = idb.SQLGetId(dr,5);
                       
                        // Total includes every row whose LevySource_TransactionID points at this
                        // one, and UnitPrice is derived from that total: Total 33 with Quantity 3
                        // gives 11. A quantity of 0 or 1 keeps the total as the unit price, which
                        // also avoids dividing by zero.
                        tran.Total = addLevyAmountToTotal(tran.TransactionID,idb.SQLGetDecimal(dr, 4));
                        tran.UnitPrice = tran.Quantity>1 ? tran.Total / tran.Quantity : tran.Total;
                        tran.DateCreated = idb.SQLGetDateTime(dr, 8);
                        tran.IsPOSPrinted = idb.SQLGetBoolean(dr, 6);
                        tran.PosRateRuleID = idb.SQLGetId(dr,16);
                        tran.SellingOptions = idb.SQLGetString(dr, 9);
                        tran.LevyID = idb.SQLGetId(dr,11);
                        tran.Modifier_TransactionID = idb.SQLGetId(dr,14);
                        tran.PlateControlled = idb.SQLGetBoolean(dr,15);
                        tran.HasBeenPlated = idb.SQLGetBoolean(dr,13);
                        tran.PaymentTypeID = idb.SQLGetId(dr,18);
                        tran.ExpenseTypeID = idb.SQLGetId(dr,19);
                        tran.ProcessMessage = idb.SQLGetString(dr,20);
                        // The stored byte is cast straight to the ReturnedTypes enum.
                        tran.ReturnedType = (ReturnedTypes)dr.GetByte(21);
                        tran.PosRateRuleApplied = idb.SQLGetBoolean(dr,22);

                        //no need for levy's
                        if (tran.LevyID <= 0)
                        {
                            // Levy rows are left out because addLevyAmountToTotal has already
                            // added their amounts to the line they belong to.
                            list.Add(tran);

                            // POSComment holds one modifier per newline: "No ice\nLemon\n" yields
                            // two id -2 text rows, and the trailing empty piece is skipped.
                            string[] modifiers = idb.SQLGetString(dr, 7).Split('\n');

                            foreach (string mod in modifiers)
                            {
                                if (string.IsNullOrEmpty(mod))
                                    continue;

                                Transaction modTran = new Transaction();
                                modTran.TransactionID = -2;
                                modTran.Description = mod;
                                list.Add(modTran);
                            }
                            if (!string.IsNullOrEmpty(pSeparatorText))
                            {
                                // list.Count is checked after the line and its modifier rows are
                                // added. A separator index therefore counts every display row so
                                // far, including modifier rows and earlier separators.
                                if (stTab.SeparatorIndexes.Contains(list.Count))
                                {
                                    Transaction modTran = new Transaction();
                                    modTran.TransactionID = -2;
                                    modTran.Description = pSeparatorText;
                                    list.Add(modTran);
                                }
                            }
                        }
                    } //while

                    /* Allocated To Reservations */
                    if (dr.NextResult())
                    {
                        // One row per reservation/account/rule-flag group from the second SELECT;
                        // each becomes a negative allocation line.
                        while (dr.Read())
                        {
                            Transaction resAllocationTran = new Transaction();

                            int accountID = idb.SQLGetId(dr, 0);
                            int resID = idb.SQLGetId(dr, 1);

                            // Ordinals differ by query: the closed-tab SELECT has the tab name at
                            // 5 and the rule flag at 6, while the open-tab one has the flag at 5.
                            if (pClosedTable)
                            {
                                resAllocationTran.PosRateRuleApplied = idb.SQLGetBoolean(dr,6);

                                // Closed tabs whose name ends in "(CN)" get no reservation
                                // allocation rows.
                                if (idb.SQLGetString(dr,5).EndsWith("(CN)"))
                                    continue;
                            }
                            else
                                resAllocationTran.PosRateRuleApplied = idb.SQLGetBoolean(dr,5);

                            string allocationString = "Allocated To : ";

                            // An account name wins over the reservation's guest name. With neither
                            // id positive, the label takes column 5 as a string, which in the
                            // closed-tab query is the tab name.
                            if (accountID > 0)
                                allocationString += idb.SQLGetString(dr, 4);
                            else if (resID > 0)
                                allocationString += SdhReservation.GetGuestName(resID);
                            else
                                allocationString += idb.SQLGetString(dr, 5);

                            // Id -1 marks allocation rows. The sums are negated so they subtract
                            // from the listed line totals: an allocated sum of 80 appears as Total
                            // -80.
                            resAllocationTran.TransactionID = -1;
                            resAllocationTran.Description = allocationString;
                            resAllocationTran.Quantity = 1;
                            resAllocationTran.UnitPrice = idb.SQLGetDecimal(dr, 2) * -1;
                            resAllocationTran.Total = idb.SQLGetDecimal(dr, 3) * -1;
                            resAllocationTran.IsPOSPrinted = true;

                            list.Add(resAllocationTran);
                        }
                    }/* Allocated To Reservations */


                    /* Allocated To Accounts */
                    if (dr.NextResult())
                    {
                        // Third SELECT, grouped by account and rule flag. It returns rows only
                        // when neither the line nor the tab has a reservation, the line or the tab
                        // has an account, and the tab's CNOrigPosTabID is null.
                        while (dr.Read())
                        {
                            int externalAccountID =  idb.SQLGetId(dr, 4);
                            bool isExtAccount = externalAccountID > 0;
                            string accountName = idb.SQLGetString(dr, 0);
                            string allocationString = "Allocated To : ";

                            // With an external account on the tab, the label defaults to the
                            // remote-account text. It is replaced by the remote account's name
                            // only when the remote reservations wrapper reports the expected
                            // system type as active and returns a list holding that account
                            // number.
                            if(isExtAccount)
                            {
                                allocationString = "Allocated To Remote Account";
                                RemoteReservations.IRemoteReservations remoteReservations = RemoteReservations.RemoteReservationsWrapper.GetRemoteReservations();

                                if (remoteReservations.SystemType == RemoteResSystem.Semper && remoteReservations.IsActive())
                                {
                                    List<POSRemoteResAccount> accountList = new List<POSRemoteResAccount>();
                                    if (accountList.Count <= 0)
                                        accountList = new RemoteReservations.SemperRemoteReservations().GetRemoteAccounts<POSRemoteResAccount>();


                                    if (accountList != null && accountList.Count > 0)
                                    {
                                        // FirstOrDefault returns a default struct when nothing
                                        // matches, so remoteAccount is never null; its
                                        // AccountNumber is then null and the row keeps
                                        // "Allocated To Remote Account".
                                        POSRemoteResAccount remoteAccount = accountList.FirstOrDefault(A => A.AccountNumber == externalAccountID.ToString());
                                        if (!string.IsNullOrWhiteSpace(remoteAccount.AccountNumber))
                                        {
                                            allocationString = "Allocated To : "+remoteAccount.AccountName;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Local accounts whose name ends in "(CN)" produce no allocation
                                // row.
                                if (accountName.EndsWith("(CN)"))
                                    continue;
                                allocationString += accountName;
                            }

                            Transaction accAllocationTran = new Transaction();
                            accAllocationTran.TransactionID = -1;
                            accAllocationTran.Description = allocationString;
                            accAllocationTran.Quantity = 1;
                            accAllocationTran.UnitPrice = idb.SQLGetDecimal(dr, 1) * -1;
                            accAllocationTran.Total = idb.SQLGetDecimal(dr, 2) * -1;
                            accAllocationTran.IsPOSPrinted = true;
                            accAllocationTran.PosRateRuleApplied = idb.SQLGetBoolean(dr,5);

                            list.Add(accAllocationTran);
                        }
                    }/* Allocated To Accounts */
                }//using
            }

            return list;
        }

        #region Payments

        /// <summary>
        /// Records a tendered payment as a Generic row on the tab, optionally through a card
        /// device, and then adds any gratuity as further rows. It returns Result false with a
        /// message when the device charge or the save fails. Nothing is saved after a failed device
        /// charge.
        /// </summary>
        public static POSResponseStruct AddPOSPayment(POSPaymentStruct pPayment, int pActiveUserID)
        {
            POSResponseStruct posResponse = new POSResponseStruct();
            posResponse.Result = true;
            posResponse.ResponseMessage = "";

            // Net payment: Tendered 100 with Change 15 gives 85, which is stored as Amount -85.
            decimal payAmount = pPayment.Tendered - pPayment.Change;

            SdhTransaction tran = new SdhTransaction();
            tran.Initialise(TransactionTypes.Generic);
            tran.Comments = SdlCache.GetPaymentTypeDescription(pPayment.PaymentTypeID);
            tran.PaymentTypeID = pPayment.PaymentTypeID;

            // Positive payments are stored negative; a zero or negative net is kept as it is.
            if (payAmount > 0)
                tran.Amount = payAmount * -1;
            else
                tran.Amount = payAmount;

            tran.CashChangeAmount = pPayment.Change;
            tran.PosTabID = pPayment.PosTabID;
            tran.DateEffective = DateTime.Now;
            tran.IsPOSPrinted = true;
            tran.POSTerminalID = pPayment.PosTerminalID;            
            
            PaymentDevice device;
            device.DeviceID = 0;

            // A device id is kept only for payment type id 2 with a positive PaymentDeviceID.
            // Otherwise the row carries device 0, and SaveNewTransaction takes its plain save
            // branch.
            if(pPayment.PaymentTypeID == 2 && pPayment.PaymentDeviceID > 0)
                device.DeviceID = pPayment.PaymentDeviceID;

            tran.PaymentDeviceID = device.DeviceID;

            decimal final_amount = 0;       

            // Serial devices are charged here, before saving. A non-empty reference means success
            // and is stored on the row, and SaveNewTransaction then saves a serial-device row
            // without charging it again.
            if (PayBayInterface.GetPaymentDeviceType(tran.PaymentDeviceID) == (int)PaymentDeviceTypes.SERIAL)
            {
                string cc_ref = PayBayInterface.StartTransaction(tran.PaymentDeviceID, PayBayTransactionType.Sale, payAmount, pActiveUserID);

                if (!string.IsNullOrEmpty(cc_ref))
                {
                    // tran.Amount keeps the payment stored negative, as set above.
                    if(payAmount < tran.Amount)
                        final_amount = (payAmount - tran.Amount) * -1;

                    tran.CreditCardReference = cc_ref;
                }
                else
                {
                    posResponse.Result = false;
                    posResponse.ResponseMessage = "Could not process credit card transaction !";
                    return posResponse;
                }
            }

            // When AllocateSupervisorPaymentsToWaiter is set, the payment is saved under the tab's
            // user (PosTabUserID) rather than the operator.
            int _active_user_id = SdlCache.ActiveVenue.AllocateSupervisorPaymentsToWaiter ? pPayment.PosTabUserID : pActiveUserID;

            // A failed save reports the card message when a device id is set, and the generic
            // message otherwise.
            if (!SaveNewTransaction(ref tran, -1, -1, -1, tran.PaymentTypeID, true, _active_user_id))
            {
                if (tran.PaymentDeviceID > 0)
                {
                    posResponse.Result = false;
                    posResponse.ResponseMessage = "Could not process credit card transaction !";
                    return posResponse;
                }
                else
                {
                    posResponse.Result = false;
                    posResponse.ResponseMessage = "Could not add a payment !";
                    return posResponse;
                }
            }

            if (final_amount > 0)
                addPaymentGratuity(tran, final_amount, pPayment.PosTabUserID, pPayment.BuyerLPONumber, pPayment.TipUserID, pPayment.TipAccountID);

            // Gratuity is written only after the payment has saved. addPaymentGratuity reshapes
            // this same SdhTransaction object, so from here on tran describes the gratuity row.
            if (pPayment.Gratuity > 0)
                addPaymentGratuity(tran, pPayment.Gratuity, pPayment.PosTabUserID, pPayment.BuyerLPONumber, pPayment.TipUserID, pPayment.TipAccountID);

            return posResponse;
        }

        /// <summary>
        /// _tran refers to the same object as pTran, so the caller's payment object is rewritten
        /// into a ChargedExpense gratuity and saved again as a new row with TransactionID -1.
        /// </summary>
        private static bool addPaymentGratuity(SdhTransaction pTran, decimal pAmount,int pPosTabUserID, string pBuyerLPONumber, int pTipUserID, int pTipAccountID)
        {
            SdhTransaction _tran = pTran;
            _tran.Tip_UserID = -1;
            _tran.Tip_AccountID = -1;

            // A tip user takes priority over a tip account; with neither, the tab's user receives
            // the tip.
            if (pTipUserID > 0 || pTipAccountID > 0)
            {
                if (pTipUserID > 0)
                    _tran.Tip_UserID = pTipUserID;
                else if (pTipAccountID > 0)
                    _tran.Tip_AccountID = pTipAccountID;
            }
            else
                _tran.Tip_UserID = pPosTabUserID;

            _tran.TransactionType = TransactionTypes.ChargedExpense;
            _tran.Comments = SdlCache.GetExpenseTypeDescription((int)ExpenseTypes.Gratuity);
            _tran.TransactionID = -1;
            // PaymentTypeID -1 steers SaveNewTransaction past its device branch, even though
            // PaymentDeviceID is still set from the payment.
            _tran.LevyID = _tran.PaymentTypeID = _tran.ProductID = -1;
            _tran.ExpenseTypeID = (int)ExpenseTypes.Gratuity;
            _tran.AmountInclLevies = 0;
            _tran.Amount = pAmount;
            _tran.Quantity = 1;
            _tran.DateEffective = DateTime.Now;
            _tran.IsPOSPrinted = true;

            // Only the first configured tax applies, and only when it is active: the i == 0 test
            // makes every later entry a no-op.
            List<TaxInfo> taxInfos = SdlCache.GetExpenseTaxInfos((int)ExpenseTypes.Gratuity);
            if (taxInfos != null)
            {
                for (int i = 0; i < taxInfos.Count; i++)
                    if (i == 0 && taxInfos[i].mIsActive)
                    {
                        _tran.Tax1ID = taxInfos[i].mTaxID;
                        bool isLongStay;
                        string tax_label = _tran.TaxLabel;
                        _tran.Tax1 = SdlCache.CalculateTax(out  isLongStay, _tran.Amount, taxInfos[i].mTaxID, _tran.ProductID, DateTime.Now.Date, ref tax_label, _tran.Quantity, false, -1);
                        _tran.Tax1Perc = taxInfos[i].mPercentage;
                        _tran.IsLongStay = isLongStay;
                        _tran.TaxLabel = tax_label;

                        //ESD * NON-ESD Gratuity
                        if ((!string.IsNullOrEmpty(pBuyerLPONumber)) && SdlCache.Interfaces.ESDDeviceID == (int)ESDDeviceTypes.Samsung)
                        {
                            // With a buyer LPO number and the matching ESD device type, the tax is
                            // taken out of the amount and zeroed. Amount 50 with Tax1 6.52 becomes
                            // Amount 43.48 with Tax1 0, labelled as non-GST gratuity.
                            _tran.Amount = _tran.Amount - _tran.Tax1;
                            _tran.Tax1 = 0;
                            _tran.Tax1Perc = 0;
                            _tran.TaxLabel = TaxLabels.NonGSTGratuity.ToString();
                        }
                    }
            }

            // The row is saved under the tip user when one is set; otherwise (a tip account) under
            // the tab's user.
            return SaveNewTransaction(ref _tran, -1, -1, -1, -1, true, ((_tran.Tip_UserID != -1) ?  _tran.Tip_UserID :  pPosTabUserID));
        }

        /// <summary>
        /// Adds a gratuity line to a tab: either a fixed amount or a percentage of the tab balance
        /// read from the database. It is taxed by the first gratuity tax entry when that entry is
        /// active. The bool is SaveNewTransaction's result, and any failure is rethrown wrapped.
        /// </summary>
        public static bool AddPOSGratuity(POSTenderedStruct pTendered, int pPosTabID,string pPosTerminalNo, int pActiveUserID)
        {
            try
            {
                SdhTransaction tran = new SdhTransaction();
                tran.Initialise(TransactionTypes.ChargedExpense);
                tran.Comments = SdlCache.GetExpenseTypeDescription((int)ExpenseTypes.Gratuity);
                tran.ExpenseTypeID = (int)ExpenseTypes.Gratuity;

                // A positive Amount wins; otherwise Percentage of the tab balance is used, e.g. 10
                // percent of 245.50 gives 24.55.
                if (pTendered.Amount > 0)
                    tran.Amount = pTendered.Amount;
                else
                    tran.Amount = getPercentageBalance(pTendered.Percentage, pPosTabID);

                // Rounded to cents with halves away from zero: 12.345 becomes 12.35 and -12.345
                // becomes -12.35.
                tran.Amount = Math.Round(tran.Amount, 2, MidpointRounding.AwayFromZero);
                tran.PosTabID = pPosTabID;
                tran.DateEffective = DateTime.Now;

                List<TaxInfo> taxInfos = SdlCache.GetExpenseTaxInfos((int)ExpenseTypes.Gratuity);
                if (taxInfos != null)
                {
                    for (int i = 0; i < taxInfos.Count; i++)
                        if (i == 0 && taxInfos[i].mIsActive)
                        {
                            tran.Tax1ID = taxInfos[i].mTaxID;
                            bool isLongStay;
                            string tax_label = tran.TaxLabel;
                            tran.Tax1 = SdlCache.CalculateTax(out  isLongStay, tran.Amount, taxInfos[i].mTaxID, tran.ProductID, DateTime.Now.Date, ref tax_label, tran.Quantity, false, tran.RateNameID);
                            tran.Tax1Perc = taxInfos[i].mPercentage;
                            tran.IsLongStay = isLongStay;
                            tran.TaxLabel = tax_label;
                        }
                }

                // Returns the tab owner, or the active user when the tab has none; that id is the
                // default tip receiver below.
                int chgByUserID = SetChargedByUserID(ref tran, pPosTabID, pActiveUserID);

                tran.IsPOSPrinted = true;
                tran.Tip_UserID = -1;
                tran.Tip_AccountID = -1;

                // A tip user wins over a tip account; with neither, the tab owner receives the
                // tip.
                if(pTendered.TipUserID > 0)
                    tran.Tip_UserID = pTendered.TipUserID;
                else if(pTendered.TipAccountID > 0)
                    tran.Tip_AccountID = pTendered.TipAccountID;
                else
                    tran.Tip_UserID = chgByUserID;

                tran.POSTerminalID = pPosTerminalNo;

                // Saved under the active user, whoever receives the tip.
                return SaveNewTransaction(ref tran, -1, -1, -1, -1, true, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not add POS gratuity", ex);
            }
        }

        /// <summary>
        /// Writes each entry's Message into ProcessMessage, one UPDATE per entry on one handler.
        /// Returns true only when every entry was updated; an empty list compares 0 with 0 and so
        /// returns true.
        /// </summary>
        public static bool UpdatePOSTransProcessMessage(List<POSProccessMessageStruct> pProccessList)
        {
            int totalUpdated = 0;
            try
            {
                string sql = "UPDATE SdTransactions SET ProcessMessage=@ProcessMessage WHERE TransactionID=@TransactionID";

                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    if (pProccessList != null && pProccessList.Count > 0)
                    {
                        for (int i = 0; i < pProccessList.Count; i++)
                        {
                            idb.CreateCommand(sql);
                            idb.AddParameter("@ProcessMessage", DbType.String, Utils.SQLStringPar(pProccessList[i].Message, true), ParameterDirection.Input);
                            idb.AddParameter("@TransactionID", DbType.String, pProccessList[i].TransactionID, ParameterDirection.Input);
                            // An update that touches no row ends the loop, so later entries are
                            // not attempted and the result is false.
                            if (idb.ExecuteNonQuery() <= 0)
                                break;
                            else
                                totalUpdated++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not update pos trans process messages", ex);
            }

            return totalUpdated == pProccessList.Count;
        }

        #endregion

        #region Discounts

        /// <summary>
        /// Adds a discount as a negative ChargedExpense line: a fixed amount or a percentage of the
        /// tab balance, taxed only when the Discount expense type is taxable. After a save it marks
        /// the tab's non-product lines printed and logs who granted it. The return value is that
        /// printed-flag result, so false means the save did not happen.
        /// </summary>
        public static bool AddPOSDiscount(POSTenderedStruct pTendered, int pPosTabID, string pPosTerminalNo, int pActiveUserID, string pReason, int pSuperUserID)
        {
            bool posResponse = false;

            try
            {
                SdhTransaction tran = new SdhTransaction(TransactionTypes.ChargedExpense);
                // A given reason replaces the standard Discount description as the line text.
                tran.Comments = !string.IsNullOrEmpty(pReason) ? pReason : SdlCache.GetExpenseTypeDescription((int)ExpenseTypes.Discount);
                tran.ExpenseTypeID = (int)ExpenseTypes.Discount;

                tran.Amount = pTendered.Amount * -1;

                // The amount is taken positive from the request or computed from the balance, then
                // forced negative: 15 percent of 200 gives 30, stored as -30.
                if (pTendered.Amount > 0)
                    tran.Amount = pTendered.Amount;
                else
                    tran.Amount = getPercentageBalance(pTendered.Percentage, pPosTabID);

                if (tran.Amount > 0)
                    tran.Amount = tran.Amount*-1;

                tran.Amount = Math.Round(tran.Amount, 2, MidpointRounding.AwayFromZero);
                tran.PosTabID = pPosTabID;
                tran.DateEffective = DateTime.Now;

                // A zero discount skips the tax lookup but is still saved.
                if (tran.Amount != 0)
                {
                    if (SdlCache.ExpenseTypes != null)
                    {
                        // Only the first matching expense type is examined, since the loop breaks
                        // after it either way. The first tax info is applied when the type is
                        // taxable and that entry is active.
                        foreach (SdlExpenseType et in SdlCache.ExpenseTypes.Where(a => a.ExpenseTypeID == tran.ExpenseTypeID).ToList())
                        {
                            List<TaxInfo> taxInfos = SdlCache.GetExpenseTaxInfos(tran.ExpenseTypeID);

                            if (!et.IsTaxable || taxInfos == null)
                                break;
                            else
                            {
                                for (int i = 0; i < taxInfos.Count; i++)
                                {
                                    if (taxInfos[i].mIsActive && i == 0)
                                    {
                                        tran.Tax1ID = taxInfos[i].mTaxID;
                                        tran.Tax1 = SdlCache.CalculateTax(tran.Amount, taxInfos[i].mTaxID);
                                        tran.Tax1Perc = taxInfos[i].mPercentage;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }

                tran.POSTerminalID = pPosTerminalNo;

                // The tab owner id returned here is also the user the discount row is saved under.
                int chgByUserID = SetChargedByUserID(ref tran, pPosTabID, pActiveUserID); 

                if (SaveNewTransaction(ref tran, -1, -1, -1, tran.PaymentTypeID, true, chgByUserID))
                {
                    posResponse = UpdateNonProductPOSPrinted(pPosTabID);

                    // The activity log names the supervisor when an override id is given, and the
                    // active user otherwise.
                    if(pSuperUserID > 0)
                    {
                        string superUserName = SdlCache.GetUserFirstLastName(pSuperUserID);
                        ActivityLog.AddPosActivity("Discount added. Supervisor Override by " + superUserName, pPosTabID, pActiveUserID);
                    }
                    else
                    {
                        string userName = SdlCache.GetUserFirstLastName(pActiveUserID);
                        ActivityLog.AddPosActivity("Discount added by " + userName, pPosTabID, pActiveUserID);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not add POS discount", ex);
            }

            return posResponse;
        }
        #endregion

        /// <summary>
        /// Percentage of the tab's stored balance: balance 180 with 12.5 gives 22.5. No rounding
        /// happens here; both callers round afterwards.
        /// </summary>
        private static decimal getPercentageBalance(decimal pPercentage, int pPosTabID)
        {
            decimal balance = Tables.GetTabBalanceFromDatabase(pPosTabID);
            return (balance * pPercentage) / 100;
        }

        /// <summary>
        /// Looks up the tab's owner and, when the acting user differs, sets ChargedByUserID: the
        /// owner when cancelling, the acting user otherwise. Returns the owner id in every case.
        /// Example: owner 7 and active user 3 sets 3 (or 7 when cancelling) and returns 7.
        /// </summary>
        public static int SetChargedByUserID(ref SdhTransaction refTran, int pPosTabID, int pActiveUserID, bool pIsCancelling = false)
        {
            int tableUserID = -1;
            try
            {
                string sql = "SELECT UserID FROM SdPosTabs WHERE PosTabID="+pPosTabID.ToString();
                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand(sql);
                    using (DbDataReader dr = idb.ExecuteReader())
                    {
                        if (dr.Read())
                            tableUserID = idb.SQLGetId(dr,0);

                        // A missing tab row, or a UserID read as zero or below, makes the acting
                        // user the owner; the check below then leaves ChargedByUserID untouched.
                        if (tableUserID <= 0)
                            tableUserID = pActiveUserID;
                    }
                }

                if(pActiveUserID != tableUserID)
                {
                    if(pIsCancelling)
                        refTran.ChargedByUserID = tableUserID;
                    else
                        refTran.ChargedByUserID = pActiveUserID;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not set charged by user", ex);
            }

            return tableUserID;
        }

        #region Edit Transactions

        /// <summary>
        /// Applies a new quantity and/or unit price to each listed line and saves it through
        /// EditTransaction. Tendered.Percentage carries the new quantity and Tendered.Amount the
        /// new price. For printed lines whose quantity changed, the difference is put back on hand
        /// or logged as stock loss. The return is whatever res holds after the last line processed.
        /// </summary>
        public static bool EditPOSTransactions(POSEditTransStruct pEditTrans, bool pUpdateStock, int pActiveUserID)
        {
            string reason = "";
            decimal amount = 0;
            decimal newQty = 0;
            bool res = false;

            try
            {
                if (pEditTrans.TranIDs.Count > 0)
                {
                    foreach (int tranID in pEditTrans.TranIDs)
                    {
                        // These values are reset from the request on every pass because the
                        // returned-line branch negates amount.
                        amount = pEditTrans.Tendered.Amount;
                        newQty = pEditTrans.Tendered.Percentage;

                        // A doubled line cannot have its quantity set to zero or below, so such
                        // ids are skipped.
                        if (pEditTrans.IsQty && pEditTrans.NewVal <= 0 && IsPOSDouble(tranID))
                            continue; //cannot set qty to 0 if double

                        SdhTransaction tran = new SdhTransaction();
                        tran.Load(tranID);

                        if (tran.ReturnedType == ReturnedTypes.Normal)
                        {
                            // Both values negative on a Normal line stops the whole loop, leaving
                            // every later id unedited.
                            if (pEditTrans.Tendered.Amount < 0 && pEditTrans.Tendered.Percentage < 0)
                                break; //maybe got turned into negative - discounts
                        }
                        else
                            amount = -amount;

                        int tran_qty = tran.Quantity;
                        // Current unit price including levies when known: AmountInclLevies 23 over
                        // Quantity 2 gives 11.50. Otherwise the stored UnitPrice is used.
                        decimal tran_price = tran.AmountInclLevies > 0 ?  tran.AmountInclLevies/tran.Quantity : tran.UnitPrice;

                        // The sign of the existing price is remembered so that an override cannot
                        // turn a credit into a charge.
                        bool isCredit = tran_price < 0;

                        // A price override replaces the derived price; a quantity-only edit keeps
                        // it.
                        if (!pEditTrans.IsQty)
                            tran_price = amount;

                        // The new quantity is truncated to short, so 2.9 becomes 2. A value that
                        // truncates to zero leaves the quantity unchanged.
                        if ((short)newQty != 0)
                            tran.Quantity = (short)newQty;

                        // Credits are kept negative. Normal charges are forced positive, while
                        // lines of other returned types may stay negative.
                        if (isCredit && tran_price > 0)
                            tran_price = tran_price * -1;

                        if (!isCredit && tran_price < 0 && tran.ReturnedType == ReturnedTypes.Normal)
                            tran_price = tran_price * -1;


                        // Amount is recomputed from the possibly new quantity and price, e.g. 3 x
                        // 11.50 = 34.50. Tax follows from that amount using the line's existing
                        // tax id.
                        tran.Amount = (tran.Quantity * tran_price);
                        tran.UnitPrice = tran_price;
                        tran.Tax1 = SdlCache.CalculateTax(tran.Amount, tran.Tax1ID);

                        // Expired lines record the negated price as their cost.
                        if(tran.ReturnedType == ReturnedTypes.Expire)
                            tran.CostPrice = tran_price * -1;

                        if (pEditTrans.IsQtyAndPrice)
                            reason = " - Price and Qty changed";
                        else if (pEditTrans.IsQty)
                            reason = " - Qty changed";
                        else
                            reason = " - Price Override";

                        // Both branches attribute the edit with cancelling semantics, so an acting
                        // user who differs from the tab owner leaves ChargedByUserID as the owner.
                        if (!tran.IsPOSPrinted)
                        {
                            SetChargedByUserID(ref tran, pEditTrans.PosTabID, pActiveUserID, true);
                            res = tran.EditTransaction(reason, pActiveUserID, false, pEditTrans.SupervisorUserID);
                        }
                        else
                        {
                            SetChargedByUserID(ref tran, pEditTrans.PosTabID, pActiveUserID, true);
                            if (tran.EditTransaction(reason, pActiveUserID, false, pEditTrans.SupervisorUserID))
                            {
                                res = true;

                                if (tran.IsPOSPrinted)
                                {
                                    if (pEditTrans.IsQtyAndPrice || pEditTrans.IsQty)
                                    {
                                        if (tran.ProductID > 0)
                                        {
                                            // The delta is the old quantity minus the new one: 5
                                            // reduced to 3 passes 2, and 3 raised to 5 passes -2.
                                            // It goes on hand when pUpdateStock is set and is
                                            // logged as stock loss otherwise.
                                            if (pUpdateStock)
                                                SdhProduct.UpdateStockOnHand(tran.ProductID, tran.StorageAreaID, tran_qty - tran.Quantity, tran_qty - tran.Quantity, false, pActiveUserID, 0, "", "", -1);
                                            else
                                                BelraBex.StockLoss.Save(tran.TransactionID, tran.ProductID, tran.StorageAreaID, tran.SalesDepartmentID, tran.PosTabID, tran_qty - tran.Quantity, reason);
                                        }
                                    }
                                }
                            }
                        }

                        // Logged only when res is true; a supervisor override also names the
                        // product through SdlCache.GetProduct.
                        if (res)
                        {
                            if (pEditTrans.SupervisorUserID > 0)
                            {
                                string superUserName = SdlCache.GetUserFirstLastName(pEditTrans.SupervisorUserID);
                                ActivityLog.AddPosActivity(reason + " on product " + SdlCache.GetProduct(tran.ProductID).Name + ". Supervisor Override by " + superUserName, pEditTrans.PosTabID, pActiveUserID);
                            }
                            else
                                ActivityLog.AddPosActivity(reason, pEditTrans.PosTabID, pActiveUserID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not edit POS transactions", ex);
            }

            return res;
        }

        /// <summary>
        /// Reads the line's IsPOSDouble flag; a missing row gives false.
        /// </summary>
        public static bool IsPOSDouble(int pTranID)
        {
            bool isdouble = false;

            try
            {
                string sql = "SELECT IsPOSDouble FROM SdTransactions (NOLOCK) WHERE TransactionID=" + pTranID.ToString();
                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand(sql);
                    using (DbDataReader dr = idb.ExecuteReader())
                    {
                        if (dr.Read())
                            isdouble = idb.SQLGetBoolean(dr,0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not check pos double", ex);
            }

            return isdouble;
        }
        #endregion
        #region Reservations

        /// <summary>
        /// Moves the tab's non-prepaid, non-cancelled lines to a reservation (against its account
        /// or contact), or to an account when no reservation id is given. It then closes the tab
        /// with an activity message. The tab is closed even when no lines qualified, and the method
        /// returns true only when Tables.CloseTable succeeds.
        /// </summary>
        public static bool TransferPOSTransToRoom(int pPosTabID, int pActiveUserID, ReserTagInfo pReserTag)
        {
            try
            {
                List<tranTag> tagList = getTranIDs(pPosTabID,true);

                List<int> tranIDTags = new List<int>();

                foreach (tranTag info in tagList)
                {
                    if (info.TranID <= 0)
                        continue;                    

                    // For a reservation transfer, lines already tied to a reservation through
                    // ReservationID stay where they are; an account transfer takes them all.
                    if (pReserTag.ResID > 0 && info.AlreadyLinkResID > 0)
                        continue;
                        
                    tranIDTags.Add(info.TranID);
                }

                string tarTag = string.Empty;

                // The target tag is Conf or Acc. It comes from the reservation's IsConference
                // flag, or, for account transfers, from two Devices.MayExecuteApp checks.
                if (pReserTag.ResID > 0)
                    tarTag = pReserTag.IsConference ? "Conf" : "Acc";
                else
                    tarTag = (Devices.MayExecuteApp(128) && !Devices.MayExecuteApp(2)) ? "Conf" : "Acc";
               
                if (tranIDTags.Count > 0)
                {
                    if (pReserTag.ResID > 0)
                    {
                        // A reservation transfer goes against the account when AccountID is
                        // positive, and against the contact otherwise.
                        if (pReserTag.AccountID > 0)
                            SdhTransaction.TransferPOSTrans(tranIDTags, -1, pReserTag.AccountID, pReserTag.ResID, pActiveUserID, false, -1, tarTag);
                        else
                            SdhTransaction.TransferPOSTrans(tranIDTags, pReserTag.ContactID, -1, pReserTag.ResID, pActiveUserID, false, -1, tarTag);
                    }
                    else
                        SdhTransaction.TransferToAccount(tranIDTags, pReserTag.AccountID, pActiveUserID, false,false,-1, tarTag);
                }

                SdhPosTab posTab = new SdhPosTab();

                posTab.Load(pPosTabID);

                string logMsg = "Closed to reservation";

                // The log message names the folio number for reservations and the trimmed name for
                // accounts.
                if (pReserTag.ResID > 0)
                    logMsg = "Closed to reservation : folio# " + pReserTag.ResID.ToString();
                else
                    logMsg = "Closed to account : " + pReserTag.Name.Trim();

                if (Tables.CloseTable(posTab, pActiveUserID,logMsg))
                    return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not close to reservation", ex);
            }

            return false;
        }

        /// <summary>
        /// Per-line ids read by getTranIDs: TranID is TransactionID, ResID is Room_ProductID and
        /// AlreadyLinkResID is ReservationID.
        /// </summary>
        private struct tranTag
        {
            public int TranID;
            public int ResID;
            public int AlreadyLinkResID;
        }

        /// <summary>
        /// Lists the tab's non-cancelled lines, optionally only those not prepaid. A tab id of zero
        /// or below gives an empty list without querying.
        /// </summary>
        private static List<tranTag> getTranIDs(int pPosTabID, bool pExcludePrePaid)
        {
            List<tranTag> tranIDTags = new List<tranTag>();
            try
            {
                if (pPosTabID > 0)
                {
                    string sql = "SELECT TransactionID,Room_ProductID,ReservationID FROM SdTransactions WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL";
                    if(pExcludePrePaid)
                        sql += " AND IsPrePaid="+DatabaseHandler.SQLBoolean(false);

                    using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        idb.CreateCommand(sql);
                        using (DbDataReader dr = idb.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                tranTag tag;
                                tag.TranID= idb.SQLGetId(dr, 0);
                                tag.ResID = idb.SQLGetId(dr, 1);
                                tag.AlreadyLinkResID = idb.SQLGetId(dr, 2);
                                tranIDTags.Add(tag);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the transactions", ex);
            }

            return tranIDTags;
        }

        /// <summary>
        /// Turns each listed line into a return: it negates amount, tax and unit price, marks the
        /// line Returned and unprinted, appends " (R)" to its text and takes the product's last
        /// price as cost. Recipes and unknown products are skipped. Returns true when at least one
        /// edit succeeded; null or empty input gives false.
        /// </summary>
        public static bool MarkTransactionsAsReturns(List<int> pTransIDs, int pActiveUserID)
        {
            bool res = false;

            if (pTransIDs == null || pTransIDs.Count <= 0)
                return res;

            try
            {
                foreach (int id in pTransIDs)
                {
                    SdhTransaction tran = new SdhTransaction();
                    tran.Load(id);

                    SdhProduct prod = SdlCache.GetProduct(tran.ProductID);

                    if (prod != null && prod.IsRecipe == false) //cannot do returns for recipes
                    {
                        // Amount 24 with Tax1 3.13 becomes -24 and -3.13.
                        tran.Amount = (-tran.Amount);
                        tran.Tax1 = (-tran.Tax1);
                        tran.UnitPrice = (-tran.UnitPrice);
                        tran.ReturnedType = ReturnedTypes.Returned;
                        tran.ReturnedDate = DateTime.Now;
                        // With IsPOSPrinted cleared, the line is picked up again by
                        // GetPosUnprocessedTransactions when pOnlyUnProcessed is set.
                        tran.IsPOSPrinted = false;
                        tran.ReturnedReason = "";
                        tran.Comments += " (R)";
                        tran.CostPrice = SdhProduct.GetProductLastPrice(tran.ProductID); 

                        if (tran.EditTransaction(" - Marked as Returned", pActiveUserID))
                            res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not mark return transactions", ex);
            }

            return res;
        }

        /// <summary>
        /// Transfers each line pre-allocated through Room_ProductID (see
        /// AllocateTransDirectlyToRoom) to that reservation, one call per line, then closes the
        /// tab. Lines that already hold a ReservationID are skipped. Returns false when the tab id
        /// is not positive, the tab is already closed or closing fails.
        /// </summary>
        public static bool TransferPOSTransDirectlyToRoom(int pPosTabID, int pActiveUserID)
        {
            if (pPosTabID <= 0)
                return false;

            try
            {
                SdhPosTab posTab = new SdhPosTab();
                posTab.Load(pPosTabID);

                List<tranTag> tagList = getTranIDs(pPosTabID, true);

                foreach (tranTag info in tagList)
                {
                    // Lines without a room allocation stay on the tab untouched.
                    if (info.TranID <= 0 || info.ResID <= 0)
                        continue;

                    if (info.AlreadyLinkResID > 0)
                        continue;

                    SdhTransaction.TransferToReservation(info.TranID, info.ResID, pActiveUserID);
                }

                if (!posTab.Closed && Tables.CloseTable(posTab, pActiveUserID, "Closed to multiple reservations"))
                    return true; // close the table
            }
            catch (Exception ex)
            {
                throw new Exception("Could not transfer transactions to multiple reservations", ex);
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Loads a tab's non-cancelled lines, only the unprinted ones when pOnlyUnProcessed is set.
        /// A non-positive tab id returns an empty list.
        /// </summary>
        public static List<SdhTransaction> GetPosUnprocessedTransactions(bool pOnlyUnProcessed, int pPosTabID)
        {
            List<SdhTransaction> list = new List<SdhTransaction>();

            if (pPosTabID <= 0)
                return list;

            try
            {
                string where = "WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL";
                if (pOnlyUnProcessed)
                    where += " AND IsPOSPrinted="+DatabaseHandler.SQLBoolean(false);

                list = new SdhTransaction(TransactionTypes.Generic).LoadTransactions(where, 0, null);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get pos unprecessed transactions", ex);
            }
            return list;
        }

        

        /// <summary>
        /// True when the tab has no non-cancelled line lacking Room_ProductID, which includes a tab
        /// with no lines at all. False for a non-positive tab id.
        /// </summary>
        public static bool AllPOSTransactionsAllocated(int pPosTabID)
        {
            if (pPosTabID <= 0)
                return false;

            try
            {
                string where = "WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND Room_ProductID IS NULL";
                return Utils.CountRows("SdTransactions", where) <= 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not check if pos transactions were allocated", ex);
            }
        }

        /// <summary>
        /// Writes the reservation id into Room_ProductID on every non-cancelled, unallocated line
        /// of the tab, so TransferPOSTransDirectlyToRoom can move them later. It refuses a
        /// non-positive or tentative reservation and a non-positive tab. Otherwise it returns true
        /// once the loop ends, whatever each EditTransaction returned.
        /// </summary>
        public static bool AllocateTransDirectlyToRoom(int pResID, int pPosTabID, int pActiveUserID)
        {
            if (pResID <= 0)
                return false;

            try
            {
                List<int> reserIDList = new List<int>();
                reserIDList.Add(pResID);
                if (Reservations.IsTableReservationsTentative(reserIDList))
                    return false;

                if (pPosTabID <= 0)
                    return false;                

                string where = "WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND Room_ProductID IS NULL";
                List<SdhTransaction> list = new SdhTransaction(TransactionTypes.Generic).LoadTransactions(where, 0, null);

                foreach (SdhTransaction tran in list)
                {
                    tran.Room_ProductID = pResID;
                    tran.EditTransaction("Allocated to room", pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not allocate pos transactions to room", ex);
            }

            return true;
        }

        /// <summary>
        /// True when POSComment starts with "*", or when any non-cancelled line names this one in
        /// Modifier_TransactionID.
        /// </summary>
        public static bool TransactionHasModifiers(SdhTransaction pTran)
        {
            if (pTran.POSComment.StartsWith("*"))
                return true;

            return Utils.CountRows("SdTransactions", "WHERE Cancel_TransactionID IS NULL AND Modifier_TransactionID=" + Utils.SQLSetIdStr(pTran.TransactionID)) > 0;
        }

        /// <summary>
        /// Saves a line whose quantity the caller has already changed. It attributes the edit with
        /// cancelling semantics, so a differing actor leaves the tab owner as ChargedByUserID.
        /// </summary>
        public static bool EditRepeatTransaction(SdhTransaction pTran, int pPosTabID, int pActiveUserID)
        {
            bool res = false;

            try
            {
                SetChargedByUserID(ref pTran, pPosTabID, pActiveUserID, true);
                res = pTran.EditTransaction("Qty changed", pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not edit a repeat transaction", ex);
            }

            return res;
        }

        /// <summary>
        /// Processes returned lines: brought-back stock goes back on hand (recipes through their
        /// ingredients), anything else is logged as a loss. Every line is then flagged as
        /// stock-processed. True once every line is processed; false when there are none.
        /// </summary>
        public static bool DoPOSReturns(List<POSReturnStock> pReturns, int pActiveUserID, int pPosTerminalID)
        {
            // Stays false for null or empty input and becomes true only after the loop finishes;
            // an exception inside it is rethrown wrapped.
            bool res = false;

            if (pReturns == null || pReturns.Count <= 0)
                return res;

            try
            {
                foreach (POSReturnStock ret in pReturns)
                {
                    SdhTransaction tran = new SdhTransaction(TransactionTypes.Generic);
                    tran.Load(ret.TransID);

                    // Only brought-back lines with a known product return stock and get their
                    // reason stored. Recipes credit each ingredient with pIsDeductStock false,
                    // using the terminal's storage mapping.
                    if (ret.BringBack)
                    {
                        SdhProduct prod = SdlCache.GetProduct(tran.ProductID);

                        if (prod != null)
                        {
                            if (prod.IsRecipe)
                                UpdateRecipeStockOnHand(tran.StorageAreaID, tran.Quantity, prod.ProductID, false, pActiveUserID, pPosTerminalID, tran.TransactionID);
                            else
                                SdhProduct.UpdateStockOnHand(tran.ProductID, tran.StorageAreaID, tran.Quantity, tran.Quantity, false, pActiveUserID, tran.CostPrice, "", "", tran.TransactionID);

                            updateTransactionReturnReason(tran.TransactionID, ret.ReturnReason);
                        }
                    }
                    else
                        BelraBex.StockLoss.Save(tran.TransactionID, tran.ProductID, tran.StorageAreaID, tran.SalesDepartmentID, tran.PosTabID, tran.Quantity, "Returned");

                    // Both flags are set for every line, brought back or not, including lines
                    // whose product was not found; the raw UPDATE is issued through
                    // SdlCache.GetDataSet.
                    SdlCache.GetDataSet("UPDATE SdTransactions SET StockUpdated=" + DatabaseHandler.SQLBoolean(true) + ", IsStockProcessed=" + DatabaseHandler.SQLBoolean(true) + " WHERE TransactionID=" + tran.TransactionID.ToString());
                }
                res = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not do returns", ex);
            }

            return res;
        }

        /// <summary>
        /// Stores the return reason, with null stored as an empty string; true when a row was
        /// updated.
        /// </summary>
        private static bool updateTransactionReturnReason(int pTranID, string pReason)
        {
            bool res = false;

            try
            {
                string sql = "UPDATE SdTransactions SET ReturnedReason = @ReturnedReason WHERE TransactionID = " + pTranID.ToString();

                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand(sql);
                    idb.AddParameter("@ReturnedReason", DbType.String, pReason ?? string.Empty, ParameterDirection.Input);

                    if (idb.ExecuteNonQuery() > 0)
                        res = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not update transaction returned description", ex);
            }

            return res;
        }

        /// <summary>
        /// Saves a ChargedExpense refund line through SaveNewRefund, already marked printed, with
        /// the expense type's description as its text. A zero amount saves nothing and returns
        /// false; any other amount is stored with the sign given.
        /// </summary>
        public static bool AddPOSRefund(POSRefundStruct pRefund)
        {
            bool res = false;

            try
            {
                if (pRefund.Amount != 0)
                {
                    SdhTransaction tran = new SdhTransaction(TransactionTypes.ChargedExpense);
                    tran.Amount = pRefund.Amount;
                    tran.PosTabID = pRefund.PosTabID;
                    tran.POSTerminalID = pRefund.PosTerminalID;
                    tran.IsPOSPrinted = true;
                    tran.ExpenseTypeID = pRefund.ExpenseTypeID;
                    tran.DateEffective = DateTime.Now;
                    tran.DateCreated = DateTime.Now;
                    tran.TerminalID = pRefund.TerminalID;
                    tran.IsExpense = true;
                    tran.Comments = SdlExpenseTypes.GetExpenseTypeDescription(pRefund.ExpenseTypeID);

                    res = tran.SaveNewRefund(-1, -1, -1, -1, true, pRefund.ActiveUserID);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not add POS refund", ex);
            }

            return res;
        }

        /// <summary>
        /// Builds one unsaved discount line per rule and returns them, each with tax zeroed.
        /// Nothing is written here; SetChargedByUserID only reads the tab owner.
        /// </summary>
        public static List<SdhTransaction> ChargeRateRuleDiscount(List<SdlModifierRules> pRules, int pProductID, int pRateNameID, int pPosTabID, string pTerminalNo, int pActiveUserID)
        {
            List<SdhTransaction> rateRuleDisTranList = new List<SdhTransaction>();

            try
            {
                // A rate name of zero or below falls back to the venue default.
                int _rateNameID = pRateNameID > 0 ? pRateNameID : SdlCache.ActiveVenue.DefaultRateNameID;

                for (int i = 0; i < pRules.Count; i++)
                {
                    SdhTransaction _discountTran = new SdhTransaction(TransactionTypes.ChargedExpense);
                    _discountTran.ExpenseTypeID = (int)ExpenseTypes.Discount;
                    _discountTran.DateEffective = DateTime.Now;
                    _discountTran.Comments = "Discount on modifiers";
                    _discountTran.ModifierRuleID = pRules[i].ModifierRuleID;
                    _discountTran.PosTabID = pPosTabID;
                    _discountTran.POSTerminalID = pTerminalNo;
                    _discountTran.IsPOSPrinted = true;
                    _discountTran.Quantity = 1;

                    // A price-override rule discounts by ReplaceValueY as an amount. Any other
                    // rule treats it as a percent of the product's current rate price: price 40
                    // with Y 25 gives -10.
                    if (pRules[i].ModifierRuleID == (int)ModifierRules.ModPriceOverride)
                        _discountTran.Amount = -1 * Convert.ToDecimal(pRules[i].ReplaceValueY);
                    else
                    {
                        decimal price = getProductPrice(pProductID, _rateNameID);
                        _discountTran.Amount = ((-1 * price) * Convert.ToDecimal(pRules[i].ReplaceValueY)) / 100;
                    }

                    _discountTran.Tax1 = 0;
                    _discountTran.Tax1Perc = 0;
                    
                    SetChargedByUserID(ref _discountTran, pPosTabID, pActiveUserID);
                    
                    rateRuleDisTranList.Add(_discountTran);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not charge rate rule discounts", ex);
            }

            return rateRuleDisTranList;
        }

        /// <summary>
        /// One modifier choice. ChargePOSTransactionProduct may zero its Price and returns the list
        /// in POSChargeResponse.
        /// </summary>
        public struct ModifierDetailsStruct
        {
            public int ProductID;
            public int ModifierID;
            public int Quantity;
            public decimal Price;
            public int StorageAreaID;
            public int RoomProductID;
            public int ModifierProductID;
        }

        /// <summary>
        /// Result of ChargePOSTransactionProduct. Saved and TransID come from the main row.
        /// Transactions lists the main row, then its modifier text rows, then the saved extra rows.
        /// </summary>
        public struct POSChargeResponse
        {
            public List<ModifierDetailsStruct> ModifierList;
            public int TransID;
            public List<Transaction> Transactions;
            public bool Saved;
        }

        /// <summary>
        /// Input to AddPOSRefund; an Amount of zero means nothing is saved.
        /// </summary>
        public struct POSRefundStruct
        {
            public int ExpenseTypeID;
            public int ActiveUserID;
            public decimal Amount;
            public int PosTabID;
            public string PosTerminalID;
            public string TerminalID;
        }
        /// <summary>
        /// Charges one product line to a tab and then saves any extra modifier rows linked to it.
        /// Price, quantity and sign are adjusted first, then text, promotional value, tax, rate and
        /// stock flags are set, and then the row is saved. Display rows are returned for everything
        /// saved. Errors are rethrown wrapped; a failed main save returns Saved false with no rows.
        /// </summary>
        public static POSChargeResponse ChargePOSTransactionProduct(POSProductChargeStruct pProductChargeStruct)
        {
            POSChargeResponse posResponse = new POSChargeResponse();
            posResponse.ModifierList = new List<ModifierDetailsStruct>();
            posResponse.TransID = -1;
            posResponse.Transactions = new List<Transaction>();
            posResponse.Saved = false;

            SdhTransaction tran = new SdhTransaction(TransactionTypes.Generic);

            try
            {
                // The terminal's rate name wins; zero or below falls back to the venue default.
                int _rateNameID = pProductChargeStruct.Terminal.RateNameID > 0 ? pProductChargeStruct.Terminal.RateNameID : SdlCache.ActiveVenue.DefaultRateNameID;

                tran.POSComment = pProductChargeStruct.TranComment;                
                // Quantity falls back to 1 when not positive and is cast to short.
                tran.Quantity = (short)(pProductChargeStruct.Qty <= 0 ? 1 : pProductChargeStruct.Qty);

                tran.SubCategoryID = pProductChargeStruct.SubCategoryID;

                if (pProductChargeStruct.ChargeAsDouble)
                {
                    // Second-half-price doubles are halved first with integer division: Qty 3
                    // becomes 1 then 2, and Qty 4 becomes 2 then 4. Any other rule doubles
                    // outright, so 3 becomes 6. The price doubles in every case.
                    if (pProductChargeStruct.PosRateRuleID == (int)PosRateRules.SecondHalfPrice && pProductChargeStruct.Qty > 1)
                        tran.Quantity = (short)(tran.Quantity / 2);

                    tran.Quantity = (short)(tran.Quantity * 2);
                    tran.IsPOSDouble = true;

                    pProductChargeStruct.Price = pProductChargeStruct.Price*2;                    
                }

                if (pProductChargeStruct.Price != 0)
                {
                    // Tabs on an employee account have the price replaced by the staff amount.
                    if(pProductChargeStruct.TableAccountID > 0)
                        pProductChargeStruct.Price = EmployeeAccounts.GetStaffAmount(pProductChargeStruct.ProductID,pProductChargeStruct.Price,tran.Quantity,pProductChargeStruct.PosTabID,pProductChargeStruct.StorageAreaID,-1);
                }
                else if (pProductChargeStruct.ModifierList != null && pProductChargeStruct.ModifierList.Count > 0 && getProductPrice(pProductChargeStruct.ProductID, _rateNameID) != 0) //small product ''modification''
                {
                    // When the price is zero but the product has a rate price, positive modifier
                    // prices are reset to 0. Each struct item is copied, changed and written back,
                    // because a struct element of a list cannot be changed in place. The list is
                    // shared with the caller.
                    for (int i = 0; i < pProductChargeStruct.ModifierList.Count; i++)
                    {
                        if (pProductChargeStruct.ModifierList[i].Price > 0)
                        {
                            ModifierDetailsStruct ds = pProductChargeStruct.ModifierList[i];
                            ds.Price = 0;
                            pProductChargeStruct.ModifierList[i] = ds;
                        }
                    }
                }

                // Lines with any returned type other than Normal store the negated price.
                tran.Amount = (pProductChargeStruct.ReturnedType != ReturnedTypes.Normal ? (-pProductChargeStruct.Price) : pProductChargeStruct.Price);
                // Normal lines get SqlDateTime.MinValue as their return date; every other type is
                // stamped with the current time.
                tran.ReturnedDate = pProductChargeStruct.ReturnedType == ReturnedTypes.Normal ? SqlDateTime.MinValue.Value : DateTime.Now;
                tran.ReturnedType = pProductChargeStruct.ReturnedType;
                tran.ProductID = pProductChargeStruct.ProductID;
                tran.CategoryID = pProductChargeStruct.CategoryID;
                tran.Barcode = pProductChargeStruct.Barcode;
                tran.POSRateRuleID = pProductChargeStruct.PosRateRuleID;
                tran.POSRateRuleLinkID = pProductChargeStruct.POSRateRuleLinkID;
                tran.PosRateRuleApplied = pProductChargeStruct.RateRuleApplied;

                // Rule-priced lines record as PromotionalValue the unit price of the newest
                // non-rule, non-cancelled line of the same product on the tab. Nothing is set when
                // there is none.
                if(tran.POSRateRuleID > 0)
                {
                    string sql = "SELECT TOP 1 UnitPrice FROM SdTransactions (NOLOCK) WHERE PosTabID=" + pProductChargeStruct.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND ProductID=" + pProductChargeStruct.ProductID.ToString() + " AND POSRateRuleID IS NULL ORDER BY DateCreated DESC";
                    using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        idb.CreateCommand(sql);
                        using (DbDataReader dr = idb.ExecuteReader())
                        {
                            if (dr.Read())
                                tran.PromotionalValue = idb.SQLGetDecimal(dr, 0);
                        }
                    }
                }

                // A modifier product builds the text with buildModifierStr at quantity 0, so
                // selling option "Extra shot" gives "*Extra shot\n". The selling option's comment
                // is used when one matches ModifierID; otherwise the product description is used.
                if (pProductChargeStruct.ModifierProdID > 0)
                {
                    SellingOptions sellingOption = SdlCache.SellingOptions.FirstOrDefault(a => a.CommentID == pProductChargeStruct.ModifierID);
                    tran.Comments = buildModifierStr(0, sellingOption != null ? sellingOption.Comment : pProductChargeStruct.Product.Description, SdlCache.GetProduct(pProductChargeStruct.ModifierProdID).Name, true);
                }
                else
                    tran.Comments = pProductChargeStruct.Product.Description;
                
                tran.Modifier_TransactionID = pProductChargeStruct.ModifierTranID;

                if (!string.IsNullOrEmpty(pProductChargeStruct.AddedComment))
                    tran.Comments = tran.Comments + pProductChargeStruct.AddedComment;

                if (pProductChargeStruct.ReturnedType == ReturnedTypes.Expire)
                {
                    tran.Comments += " (E)";
                    tran.CostPrice = pProductChargeStruct.Price;
                }

                // Taxes come from the line's category. Only the first entry is applied, and only
                // if it is active, computed on the already signed amount.
                List<TaxInfo> taxInfos = SdhTaxes.GetTaxInfos(pProductChargeStruct.CategoryID, -1 /*active rateNameID isn t used anymore*/);
                if (taxInfos != null)
                {
                    for (int i = 0; i < taxInfos.Count; i++)
                        if (i == 0 && taxInfos[i].mIsActive)
                        {
                            tran.Tax1ID = taxInfos[i].mTaxID;
                            bool isLongStay;
                            string tax_label = tran.TaxLabel;
                            tran.Tax1 = SdlCache.CalculateTax(out  isLongStay, tran.Amount, taxInfos[i].mTaxID, tran.ProductID, DateTime.Now.Date, ref tax_label, tran.Quantity, false, tran.RateNameID);
                            tran.Tax1Perc = taxInfos[i].mPercentage;
                            tran.IsLongStay = isLongStay;
                            tran.TaxLabel = tax_label;
                        }
                }

                tran.PosTabID = pProductChargeStruct.PosTabID;
                tran.DateEffective = DateTime.Now;
                tran.IsPOSPrinted = false;

                //use package -> rate

                if (SdhRateNames.IsPackageFromDB(_rateNameID))
                    tran.PackageID = _rateNameID;
                else
                    tran.RateNameID = _rateNameID;

                tran.POSTerminalID = pProductChargeStruct.Terminal.TerminalNo;
                tran.StorageAreaID = pProductChargeStruct.StorageAreaID;

                // New lines start with stock not yet updated and excluded from stock.
                tran.StockUpdated = false;
                tran.StockExcluded = true;

                tran.Room_ProductID = pProductChargeStruct.RoomProductID;

                // Both the main row and the extra rows are saved under the request's ActiveUserID;
                // SetChargedByUserID is not called here.
                int _chgByID = pProductChargeStruct.ActiveUserID;

                if (SaveNewTransaction(ref tran, -1, -1, pProductChargeStruct.ProductID, -1, true, _chgByID))
                {
                    posResponse.Saved = true;
                    posResponse.TransID = tran.TransactionID;

                    Transaction postran = mapChargeTransaction(tran);

                    if (postran != null)
                        posResponse.Transactions.Add(postran);

                    // Modifier text in POSComment becomes id -2 rows, the same way GetTransactions
                    // builds them.
                    string[] modifiers = tran.POSComment.Split('\n');

                    foreach (string mod in modifiers)
                    {
                        if (string.IsNullOrEmpty(mod))
                            continue;

                        Transaction modTran = new Transaction();
                        modTran.TransactionID = -2;
                        modTran.Description = mod;
                        posResponse.Transactions.Add(modTran);
                    }

                    if (pProductChargeStruct.ModifierList != null && pProductChargeStruct.ModifierList.Count > 0)
                        posResponse.ModifierList = pProductChargeStruct.ModifierList;

                    //also need to add the modifier trans to the trans list
                    if (pProductChargeStruct.Trans != null && pProductChargeStruct.Trans.Count > 0)
                    {
                        for (int i = 0; i < pProductChargeStruct.Trans.Count; i++)
                        {
                            SdhTransaction mod_tran = pProductChargeStruct.Trans[i];

                            // Each extra row is linked to the main row before saving. Rows that
                            // fail to save are left out of the response without failing the
                            // charge.
                            mod_tran.ModifierExpenseTranID = tran.TransactionID;

                            if (SaveNewTransaction(ref mod_tran, -1, -1, -1, -1, true, _chgByID))
                            {
                                Transaction modifierTran = mapChargeTransaction(mod_tran);

                                if (modifierTran != null)
                                    posResponse.Transactions.Add(modifierTran);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not charge product transactions", ex);
            }

            return posResponse;
        }

        /// <summary>
        /// Builds the display row for a saved transaction, adding its levy rows to Total and
        /// deriving UnitPrice as GetTransactions does. Returns null for a null input.
        /// PlateControlled is always false here, whereas GetTransactions reads it from the product
        /// type.
        /// </summary>
        private static Transaction mapChargeTransaction(SdhTransaction pTran)
        {
            try
            {
                if (pTran != null)
                {
                    decimal total = addLevyAmountToTotal(pTran.TransactionID, pTran.Amount);

                    return new Transaction
                    {
                        Description = pTran.Comments,
                        Quantity = pTran.Quantity,
                        Total = total,
                        UnitPrice = pTran.Quantity > 1 ? total / pTran.Quantity : total,
                        TransactionID = pTran.TransactionID,
                        DateCreated = pTran.DateCreated,
                        IsPOSPrinted = pTran.IsPOSPrinted,
                        LevyID = pTran.LevyID,
                        Modifier_TransactionID = pTran.Modifier_TransactionID,
                        PlateControlled = false,
                        HasBeenPlated = pTran.HasBeenPlated,
                        PaymentTypeID = pTran.PaymentTypeID,
                        ReturnedType = pTran.ReturnedType,
                        ExpenseTypeID = pTran.ExpenseTypeID,
                        PosRateRuleApplied = pTran.PosRateRuleApplied,
                    };
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not map POS Transaction Class", ex);
            }

            return null;
        }

        /// <summary>
        /// Adds the Amount of every row whose LevySource_TransactionID is this id: 100 with levies
        /// 5 and 2.50 gives 107.50. Ids of zero or below return the amount unchanged without a
        /// query.
        /// </summary>
        private static decimal addLevyAmountToTotal(int pTranID, decimal pAmount)
        {
            if (pTranID <= 0)
                return pAmount;

            try
            {
                List<SdhTransaction> list = new SdhTransaction(TransactionTypes.Generic).LoadTransactions(" WHERE LevySource_TransactionID=" + pTranID.ToString(), 0, null);

                if (list != null && list.Count > 0)
                {
                    foreach (SdhTransaction tran in list)
                        pAmount = pAmount + tran.Amount;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not add POS levy amount to total", ex);
            }

            return pAmount;
        }

        /// <summary>
        /// Prefixes "*" when the modifier has a product id and "**" otherwise, adds "n X " for a
        /// positive quantity, and ends with a newline. Example: quantity 2, text "Ice", no product
        /// id gives "**2 X Ice\n".
        /// </summary>
        private static string buildModifierStr(decimal pQty, string pModifierText, string pProductName, bool pModifierHasProductID = false)
        {
            return (pModifierHasProductID ? "*" : "**") + (pQty > 0 ? pQty.ToString() + " X " : "") + pModifierText + "\n";
        }

        /// <summary>
        /// Current rate for the product from this month's rates for the given rate name, read at
        /// today's day index (day 15 reads element 14). Per-person rates take the first positive of
        /// the adult, child 1, child 2 and child 3 rates; other rate types take the unit rate.
        /// Matching entries are summed, and no match gives 0.
        /// </summary>
        private static decimal getProductPrice(int pProductID, int pRateNameID)
        {
            decimal price = 0;
            SdhMonthRates monthRate = new SdhMonthRates();

            monthRate.Load(pRateNameID, DateTime.Now.Month, DateTime.Now.Year);

            RateTypeConsts rateType = getRateType(monthRate, pProductID);
            if (monthRate != null)
                if (monthRate.mRateVals != null)
                {
                    DateTime baseRateDate = DateTime.Now;

                    foreach (SdhMonthRates.kRateVals val in monthRate.mRateVals)
                    {
                        if (val.mProductID == pProductID)
                        {
                            if (rateType == RateTypeConsts.PerPerson)
                            {
                                if (val.mAdultpp[baseRateDate.Day - 1] > 0) price += val.mAdultpp[baseRateDate.Day - 1];
                                else if (val.mChild1pp[baseRateDate.Day - 1] > 0) price += val.mChild1pp[baseRateDate.Day - 1];
                                else if (val.mChild2pp[baseRateDate.Day - 1] > 0) price += val.mChild2pp[baseRateDate.Day - 1];
                                else if (val.mChild3pp[baseRateDate.Day - 1] > 0) price += val.mChild3pp[baseRateDate.Day - 1];
                            }
                            else
                                price += val.mUnit[baseRateDate.Day - 1];
                        }
                    }
                }

            return price;
        }

        private static decimal GetProductPriceForDate(int pProductID, int pRateNameID)
        {
            decimal price = 0;

            return price;
        }

        /// <summary>
        /// Picks the rate type for the product. An empty or missing rate list gives PerUnit.
        /// </summary>
        private static RateTypeConsts getRateType(SdhMonthRates pMonthRate, int pProductID)
        {
            RateTypeConsts rateType = RateTypeConsts.PerUnit;

            if (pMonthRate.mRateVals != null && pMonthRate.mRateVals.Count > 0)
            {
                bool _isAccom = !SdlCache.IsNonAccommodation(pProductID);

                for (int i = 0; i < pMonthRate.mRateVals.Count; i++)
                {
                    // Accommodation products take the rate type of the first entry with their
                    // product type, and stay PerUnit when none matches.
                    if (_isAccom)
                    {
                        if (pMonthRate.mRateVals[i].mProductTypeID <= 0 || pMonthRate.mRateVals[i].mProductTypeID != SdlCache.GetProductTypeID(pProductID))
                            continue;

                        rateType = (RateTypeConsts)pMonthRate.mRateVals[i].mRateType;

                        break;
                    }
                    else
                    {
                        // Non-accommodation products take the type of the entry with their own
                        // product id, and fall back to Write when no entry matches.
                        rateType = RateTypeConsts.Write;
                        if (pMonthRate.mRateVals[i].mProductID > 0 && pMonthRate.mRateVals[i].mProductID == pProductID)
                        {
                            rateType = (RateTypeConsts)pMonthRate.mRateVals[i].mRateType;
                            break;
                        }
                    }
                }
            }

            return rateType;
        }

        #region Updating & Cancelling Transactions

        /// <summary>
        /// Cancels unprinted lines straight away, together with their modifier rows, and returns
        /// printed lines in Trans for a full void. Ids of zero or below are ignored, and lines
        /// whose cancel fails are skipped. The activity log entry is written only when no printed
        /// lines were handed back.
        /// </summary>
        public static POSVoidResponseStruct VoidPOSUnprocessed(List<SdhTransaction> pTrans, int pPosTabID, int pActiveUserID, int pSupervisorUserID)
        {
            POSVoidResponseStruct posVoidResponse = new POSVoidResponseStruct();
            posVoidResponse.VoidLog = "";
            posVoidResponse.Trans = new List<SdhTransaction>();

            List<SdhTransaction> modTrans = new List<SdhTransaction>();

            if (pTrans == null || pTrans.Count <= 0)
                return posVoidResponse;

            foreach (SdhTransaction tran in pTrans)
            {
                if (tran.TransactionID <= 0)
                    continue;

                if (!tran.IsPOSPrinted)
                {
                    if (!tran.CancelTransaction("Cancelled (Unprocessed)", pActiveUserID))
                        continue;
                    posVoidResponse.VoidLog += tran.Comments + " ,";

                    // A line that is itself a modifier cancels its parent modifier transaction's
                    // expense rows; a main line cancels every line pointing at it. Both paths
                    // collect the cancelled rows in modTrans for the log.
                    if (tran.Modifier_TransactionID > 0)
                    {
                        List<SdhTransaction> mList = SdhTransaction.CancelModifierExpenseTransaction(tran.Modifier_TransactionID, "Cancelled (Unprocessed)", pActiveUserID);
                        if (mList != null && mList.Count > 0)
                            modTrans.AddRange(mList.ToArray());
                    }
                    else
                        VoidModifierTransactions(tran.TransactionID, "Cancelled (Unprocessed)", ref modTrans, pActiveUserID, pSupervisorUserID);
                }
                else
                {
                    posVoidResponse.Trans.Add(tran);
                }
            }

            if (posVoidResponse.Trans.Count <= 0)
            {
                if (modTrans != null && modTrans.Count > 0)
                {
                    foreach (SdhTransaction mt in modTrans)
                        posVoidResponse.VoidLog += mt.Comments + ", ";
                }

                // Entries end in " ," or ", ", and Remove cuts the last two characters, so "Burger
                // ," is logged as "Burger".
                ActivityLog.AddPosActivity("- Void Unprocessed Transaction(s)" + (posVoidResponse.VoidLog.Length > 2 ? ": " + posVoidResponse.VoidLog.Remove(posVoidResponse.VoidLog.Length - 2) : ""), pPosTabID, pActiveUserID);
                return posVoidResponse;
            }

            return posVoidResponse;
        }

        /// <summary>
        /// Cancels every non-cancelled line whose Modifier_TransactionID or ModifierExpenseTranID
        /// is pTranID, under the supervisor when one is given. Each line is loaded and added to
        /// pModefiers before its cancel, so the list holds it whether or not the cancel succeeds.
        /// </summary>
        public static void VoidModifierTransactions(int pTranID, string pReason, ref List<SdhTransaction> pModefiers, int pActiveUserID, int pSupervisorUserID)
        {
            try
            {
                string sql = "SELECT TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND (Modifier_TransactionID=" + Utils.SQLSetIdStr(pTranID) + " OR ModifierExpenseTranID = " + Utils.SQLSetIdStr(pTranID) + ")";

                using (IDatabase idb = DatabaseHandler.GetDatabaseHandler(""))
                {
                    idb.CreateCommand(sql);

                    using (DbDataReader dr = idb.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            int tranID = idb.SQLGetId(dr, 0);

                            SdhTransaction tran = new SdhTransaction(TransactionTypes.Generic);

                            tran.Load(tranID);
                            pModefiers.Add(tran);
                            tran.CancelTransaction(pReason, pSupervisorUserID > 0 ? pSupervisorUserID : pActiveUserID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not void modifiers transactions", ex);
            }
        }

        /// <summary>
        /// True when at least one line's product should go back to stock; Any stops at the first
        /// such line. Null or empty input gives false, and nothing is written.
        /// </summary>
        public static bool ReEnterIntoStock(List<SdhTransaction> pTransList)
        {
            if (pTransList == null || pTransList.Count <= 0)
                return false;
            
            if(pTransList.Any(T=> reEnterStock(T.TransactionID, T.ProductID)))
                return true;
            
            return false;
        }

        /// <summary>
        /// A line qualifies when its product exists and is a stock item, recipe or small product,
        /// and no line names it in RecipeCredit_TransactionID.
        /// </summary>
        private static bool reEnterStock(int pTransactionID, int pProductID)
        {
            if (pProductID <= 0)
                return false;

            SdhProduct prod = SdlCache.GetProduct(pProductID);

            if (prod == null)
                return false;

               if(isRecipeExclusionCreditTran(pTransactionID))
                return false;

            return prod.IsStockItem || prod.IsRecipe || prod.IsSmallProduct;

        }
       

        private static bool isRecipeExclusionCreditTran(int pTransactionID)
        {
            return Utils.CountRows("SdTransactions","WHERE RecipeCredit_TransactionID="+pTransactionID.ToString()) > 0;
        }
        /// <summary>
        /// Cancels the listed lines and then their modifier rows, restoring stock or recording a
        /// loss for each cancelled product line. It writes one activity entry naming them.
        /// pTransLog is the caller's prefix, and each line's text is appended to it. Trans returns
        /// the product lines without an expense or payment type, plus the modifier rows.
        /// </summary>
        public static POSVoidResponseStruct VoidPOSTransactions(List<SdhTransaction> pTransList, string pTransLog, string pReason, bool pUpdateStock, int pPosTabID, int pPosTabUserID, int pPosTerminalID, int pActiveUserID, int pSuperVisorUserID)
        {
            POSVoidResponseStruct posVoidResponse = new POSVoidResponseStruct();
            posVoidResponse.VoidLog = "";
            posVoidResponse.Trans = new List<SdhTransaction>();

            if (pTransList == null || pTransList.Count <= 0)
                return posVoidResponse;

            List<SdhTransaction> modTrans = new List<SdhTransaction>();

            try
            {
                foreach (SdhTransaction tran in pTransList)
                {
                    // Lines already cancelled earlier in this loop as another line's modifier are
                    // skipped.
                    if (modTrans.Any(T => T.TransactionID == tran.TransactionID))
                        continue;

                    // Both stock flags are set on the object before CancelTransaction is called
                    // with it.
                    tran.StockUpdated = true;
                    tran.StockExcluded = true; //old excluded was refactored into 2 -> stockexcluded & stockprocessed
                    pTransLog += tran.Comments + ", ";
                    
                    // When someone other than the tab's user voids, the line is charged to the
                    // tab's user.
                    if (pActiveUserID != pPosTabUserID)
                        tran.ChargedByUserID = pPosTabUserID;

                    if (tran.CancelTransaction(pReason, pActiveUserID, pSuperVisorUserID))
                    {
                        if (tran.Modifier_TransactionID > 0)
                        {
                            List<SdhTransaction> mList = SdhTransaction.CancelModifierExpenseTransaction(tran.Modifier_TransactionID, pReason, pActiveUserID);
                            if (mList != null && mList.Count > 0)
                                modTrans.AddRange(mList.ToArray());
                        }
                        else
                            VoidModifierTransactions(tran.TransactionID, pReason, ref modTrans, pActiveUserID, pSuperVisorUserID);

                        // Stock moves only for product lines other than hotel credit and
                        // gratuities. With pUpdateStock the quantity goes back on hand at the
                        // line's cost price; otherwise it is logged as stock loss with the void
                        // reason.
                        if (tran.ProductID > 0 && tran.ProductID != (int)OkTokProductTypes.HotelCreditID && tran.ExpenseTypeID != (int)ExpenseTypes.Gratuity)
                        {
                            if (pUpdateStock)
                            {
                                SdhProduct prod = SdlCache.GetProduct(tran.ProductID);

                                if (prod != null)
                                {
                                    if (prod.IsRecipe)
                                        UpdateRecipeStockOnHand(tran.StorageAreaID, tran.Quantity, prod.ProductID, false, pActiveUserID, pPosTerminalID, tran.TransactionID);
                                    else
                                        SdhProduct.UpdateStockOnHand(tran.ProductID, tran.StorageAreaID, tran.Quantity, tran.Quantity, false, pActiveUserID, tran.CostPrice, "", "", -1);
                                }
                            }
                            else
                                BelraBex.StockLoss.Save(tran.TransactionID, tran.ProductID, tran.StorageAreaID, tran.SalesDepartmentID, tran.PosTabID, tran.Quantity, pReason);
                        }
                    }
                }

                // Only lines with no expense type and no payment type are returned as voided
                // products.
                posVoidResponse.Trans = pTransList.Where(T => T.ExpenseTypeID <= 0 && !(T.PaymentTypeID > 0)).ToList();

                //check if any modifers
                if (modTrans != null && modTrans.Count > 0)
                {
                    foreach (SdhTransaction mt in modTrans)
                    {
                        // Modifier rows follow the same stock rule, but non-recipe ones go back on
                        // hand with cost 0.
                        if (mt.ProductID > 0 && mt.ProductID != (int)OkTokProductTypes.HotelCreditID  && mt.ExpenseTypeID != (int)ExpenseTypes.Gratuity)
                        {
                            if (pUpdateStock)
                            {
                                SdhProduct prod = SdlCache.GetProduct(mt.ProductID);

                                if (prod != null)
                                {
                                    if (prod.IsRecipe)
                                        UpdateRecipeStockOnHand(mt.StorageAreaID, mt.Quantity, prod.ProductID, false, pActiveUserID, pPosTerminalID, mt.TransactionID);
                                    else
                                        SdhProduct.UpdateStockOnHand(mt.ProductID, mt.StorageAreaID, mt.Quantity, mt.Quantity, false, pActiveUserID, 0, "", "", -1);
                                }
                            }
                            else
                                BelraBex.StockLoss.Save(mt.TransactionID, mt.ProductID, mt.StorageAreaID, mt.SalesDepartmentID, mt.PosTabID, mt.Quantity, pReason);
                        }
                    }

                    foreach (SdhTransaction M in modTrans)
                    {
                        pTransLog += M.Comments + ", ";

                        // Modifier rows join Trans unless a row with the same id is already there.
                        if (!posVoidResponse.Trans.Any(T => T.TransactionID == M.TransactionID))
                            posVoidResponse.Trans.Add(M);
                    }
                }

                //done for log purposes.
                string voidStr = "";
                // The log trims the last ", " from the collected text and names the supervisor
                // when an override id is given.
                if (pSuperVisorUserID > 0)
                {
                    string superUserName = SdlCache.GetUserFirstLastName(pSuperVisorUserID);
                    voidStr = "- Void Transaction(s)" + (pTransLog.Length > 2 ? " : " + pTransLog.Remove(pTransLog.Length - 2) : "") + ". Supervisor Override by " + superUserName;
                }
                else
                    voidStr = "- Void Transaction(s)" + (pTransLog.Length > 2 ? " : " + pTransLog.Remove(pTransLog.Length - 2) : "");

                ActivityLog.AddPosActivity(voidStr, pPosTabID, pActiveUserID);
                posVoidResponse.VoidLog = voidStr;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not void pos app transactions", ex);
            }

            return posVoidResponse;
        }

        /// <summary>
        /// This method updates all the products linked to a recipe with ID of pRecipeProductID
        /// when modifying stock - either charging or voiding
        /// </summary>
        /// <param name="pStorageAreaID"></param>
        /// <param name="pQty"></param>
        /// <param name="pRecipeProductID"></param>
        /// <param name="pIsDeductStock"></param>
        /// <param name="pActiveUserID"></param>
        /// <param name="pPosTerminalID"></param>
        public static void UpdateRecipeStockOnHand(int pStorageAreaID, int pQty, int pRecipeProductID, bool pIsDeductStock, int pActiveUserID, int pPosTerminalID, int pRecipeTransactionID)
        {
            // Walks the recipe's ingredient list, which grows as nested recipes are met. A nested
            // recipe's new ingredients are inserted right after it so the loop reaches them next,
            // and populatedRecipes records which nested recipe brought each one in.
            int _storeAreaID = pStorageAreaID;

            List<int> productIDs = Recipes.GetRecipeProductIDs(pRecipeProductID, DateTime.Now);

            decimal costPrice = 0;
            List<RecipeProductStockStruct> populatedRecipes = new List<RecipeProductStockStruct>();

            for (int i = 0; i < productIDs.Count; i++)
            {
                // productQty starts as the number of recipe units being moved.
                decimal productQty = pQty;
                int recipeProductID = productIDs[i];

                costPrice = Recipes.GetChargedRecipeProductTransactionCostPrice(pRecipeTransactionID, recipeProductID);
                SdhProduct recipeProduct = SdlCache.GetProduct(recipeProductID);

                decimal divisor = 0;

                // No match yields a default struct with RecipeID 0, which marks a direct
                // ingredient of pRecipeProductID.
                RecipeProductStockStruct prodStock = populatedRecipes.FirstOrDefault(x => x.ProductID.Equals(recipeProduct.ProductID));
                               
                // For a nested ingredient, the count is scaled by the nested recipe's quantity in
                // the top recipe, and the divisor is the ingredient's quantity in the nested
                // recipe. Example: 2 dishes, each using 3 of a sauce that holds 40 of an
                // ingredient, give productQty 6 and divisor 40.
                if (prodStock.RecipeID > 0)
                {
                    productQty = Recipes.GetRecipeProductQty(pRecipeProductID, prodStock.RecipeID, DateTime.Now) * pQty;
                    divisor = Recipes.GetRecipeProductQty(prodStock.RecipeID, recipeProductID, DateTime.Now);
                }
                else
                    divisor = Recipes.GetRecipeProductQty(pRecipeProductID, recipeProductID, DateTime.Now);



                _storeAreaID = pStorageAreaID;

                // The divisor is divided by SalesQuantity when that is positive; otherwise, for
                // bulk products, by 1000 (Liquid) or 1000000 (Dry). Example: 40 with SalesQuantity
                // 20 gives 2.
                if (recipeProduct.SalesQuantity > 0)
                    divisor = divisor / recipeProduct.SalesQuantity;
                else if (recipeProduct.IsBulkProduct)
                {
                    if (recipeProduct.MeasurementTypeID == (int)MeasurementTypes.Liquid)
                        divisor = divisor / 1000;
                    else if (recipeProduct.MeasurementTypeID == (int)MeasurementTypes.Dry)
                        divisor = divisor / 1000000;
                }

                // The cost taken from the charged recipe transaction is divided by the same
                // divisor.
                costPrice = costPrice / divisor;

                if (recipeProduct != null)
                {
                    // The terminal's category mapping overrides the storage area; when several
                    // entries match, the last one wins.
                    List<CategoryStoragePrinter> categoryList = BelraBex.SdhTerminals.Load(pPosTerminalID).CategoryStoragePrinterList.Where(a => a.CategoryID == recipeProduct.ProductTypeID).ToList();

                    foreach (CategoryStoragePrinter val in categoryList)
                        _storeAreaID = val.StorageAreaID;

                    // Stock changes by productQty x divisor, negated when deducting: 6 x 2 adds 12
                    // back on a void.
                    SdhProduct.UpdateStockOnHand(recipeProduct.ProductID, _storeAreaID, (productQty*divisor) * (pIsDeductStock ? -1 : 1), (productQty * divisor) * (pIsDeductStock ? -1 : 1), false, pActiveUserID, costPrice, "", "", -1);
                }

                // The nested recipe itself has already been moved in stock above. Its ingredients
                // that are not yet listed are inserted after it, in order.
                if (recipeProduct.IsRecipe) //need to get all products linked to it as well
                {                    
                    // Check to see if we have a recipe within a recipe, and if this is so update accordingly.

                    List<int> newProductIDList = Recipes.GetRecipeProductIDs(recipeProduct.ProductID, DateTime.Now);
                    List<int> appendProductIDList = new List<int>();
                    appendProductIDList.AddRange(productIDs);

                    int insertIndex = i;

                    foreach (int recID in newProductIDList)
                    {
                        if (!productIDs.Contains(recID))
                        {
                            insertIndex = insertIndex + 1;
                            RecipeProductStockStruct refStruct;
                            refStruct.RecipeID = recipeProduct.ProductID;
                            refStruct.ProductID = recID;
                            appendProductIDList.Insert(insertIndex, recID);
                            populatedRecipes.Add(refStruct);
                        }
                    }

                    productIDs = appendProductIDList;
                }
            }
        }

        #endregion

        #region Editing Payment Transactions
        /// <summary>
        /// Changes a payment line's type and logs the old and new descriptions. The stored change
        /// goes through SdhTransaction.UpdateID, and its result is returned; the activity log is
        /// written either way.
        /// </summary>
        public static bool EditPosPaymentTransaction(int pTranID, int pPaymentTypeID, int pPosTabID, int pActiveUserID)
        {
            bool res = false;

            try
            {
                SdhTransaction tran = new SdhTransaction();
                tran.Load(pTranID);

                string paymentTypeDesc = tran.Comments;

                tran.Comments = SdlCache.PaymentTypes.Find(PT => PT.PaymentTypeID == pPaymentTypeID).Description;
                string log = "User changed payment type from " + paymentTypeDesc + " to " + tran.Comments;

                tran.PaymentTypeID = pPaymentTypeID;

                res = SdhTransaction.UpdateID(SdhTransaction.UpdateType.PaymentType, tran.TransactionID, tran.PaymentTypeID, tran.OriginalReservationID);

                ActivityLog.AddPosActivity(log, pPosTabID, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not update pos payment type", ex);
            }

            return res;
        }
        #endregion
        #region Transaction Save

        /// <summary>
        /// Saves a new line. With both a device and a payment type, serial devices are saved
        /// directly, since AddPOSPayment charges those before calling. Other devices are charged
        /// over the matching socket connection first, and the amount is replaced by what the device
        /// reports. Every other line is saved with its card reference cleared. Returns false when
        /// no connection charged and saved the line.
        /// </summary>
        public static bool SaveNewTransaction(ref SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {
            bool res = false;

            if (pTran.PaymentDeviceID > 0 && pTran.PaymentTypeID > 0)
            {
                if (SdlCache.GetPaymentDeviceType(pTran.PaymentDeviceID) == (int)PaymentDeviceTypes.SERIAL)
                {
                    res = pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
                }
                else
                {
                        string cc_ref = string.Empty;
                        if (SdlCache.SocketConnections != null && SdlCache.SocketConnections.Count > 0)
                        {
                            // Connections are scanned in order, and the loop stops once a save
                            // succeeds.
                            for (int s = 0; s < SdlCache.SocketConnections.Count && !res; s++)
                            {
                                if (SdlCache.SocketConnections[s].DeviceID == pTran.PaymentDeviceID)
                                {
                                    if (SdlCache.SocketConnections[s].Handler.Connected)
                                    {
                                        SuhPayBayInterface paybay = new SuhPayBayInterface(SdlCache.SocketConnections[s].Handler);

                                        //call the method to charge the credit card by sending out a transaction
                                        decimal pay_amount, grat_amount;
                                        if (paybay.startTransaction(PayBayTransactionType.Sale, pTran, out cc_ref, out pay_amount, out grat_amount))
                                        {
                                            // The amount the device reports replaces the row's
                                            // amount before saving.
                                            pTran.Amount = pay_amount;
                                            pTran.CreditCardReference = cc_ref;

                                            //then we save the transaction
                                            res = pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);

                                            // A gratuity reported by the device becomes its own
                                            // line through SdhTransaction.AddGratuity, only after
                                            // the payment has saved.
                                            if(res && grat_amount > 0)
                                                SdhTransaction.AddGratuity(pTran,grat_amount);
                                        }
                                        else
                                        {
                                            Utils.WriteLog("Trans Failed", Utils.LogType.EFT);
                                            // A failed charge restarts the connection only if it
                                            // has dropped; a connection that was already down is
                                            // restarted without any charge attempt.
                                            if (!paybay.Handler.Connected)
                                                SdlCache.RestartSocketConection(SdlCache.SocketConnections[s]);
                                        }
                                    }
                                    else
                                    {                                        
                                        Utils.WriteLog("Handler NOT Connected" , Utils.LogType.EFT);
                                        SdlCache.RestartSocketConection(SdlCache.SocketConnections[s]);
                                    }
                                }
                            }
                        }
                        else
                        {                           
                            Utils.WriteLog("NO Socket Connections", Utils.LogType.EFT);
                        }
                }
            }
            else //normal product or menu item or anything
            {
                // Lines without a device and a payment type never keep a card reference.
                pTran.CreditCardReference = string.Empty;
                res = pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
            }

            return res;
        }

        /// <summary>
        /// Marks the tab's lines as printed through SdhTransaction.UpdatePOSPrinted. Returns true
        /// unless that call throws, in which case the exception is rethrown wrapped.
        /// </summary>
        public static bool UpdateNonProductPOSPrinted(int pPosTabID)
        {
            bool res = false;

            try
            {
                SdhTransaction.UpdatePOSPrinted(pPosTabID, true);
                res = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not update POS printed flags", ex);
            }

            return res;
        }

        #endregion

        /// <summary>
        /// Display row returned to the POS. TransactionID is -1 for an allocation summary, -2 for a
        /// modifier or separator text line, and the stored id otherwise.
        /// </summary>
        public class Transaction
        {
            public int TransactionID { get; set; }
            public string Description { get; set; }
            public int Quantity { get; set; }
            public decimal UnitPrice { get; set; }
            public decimal Total { get; set; }
            public DateTime DateCreated { get; set; }
            public bool IsPOSPrinted { get; set; }
            public int Modifier_TransactionID { get; set; }
            public bool PlateControlled { get; set; }
            public bool HasBeenPlated { get; set; }
            public int PaymentTypeID { get; set; }
            public int ExpenseTypeID { get; set; }
            public int LevyID { get; set; }
            public string SellingOptions { get; set; }
            public int PosRateRuleID { get; set; }
            public string ProcessMessage { get; set; }

            public ReturnedTypes ReturnedType { get; set; }
            public bool PosRateRuleApplied { get; set; }
        }

        /// <summary>
        /// Links an ingredient inserted during recipe expansion to the nested recipe that brought
        /// it in.
        /// </summary>
        public struct RecipeProductStockStruct
        {
            public int RecipeID;
            public int ProductID;
        }
    }
}
