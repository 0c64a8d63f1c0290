/*
 * Closes accounting periods by stamping Pastel_ExportID on invoices, transactions,
 * invoice-transaction links and goods-received headers. A value of 0 marks a row as closed with
 * nothing to export, and a positive value names the period the row belongs to. Create seeds period
 * 1 only when SdlAccountingExports is empty, Close adds the period after the current MAX, and
 * RecalcBalances replays UpdateBalances over every period from 1. Create and Close each run an
 * ordered chain of UPDATE statements inside one DbTransaction, insert the period row last, commit,
 * and only then call UpdateBalances. Later statements select rows by the IDs that earlier
 * statements wrote, so their order matters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using SBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Static, so this flag is shared by every caller in the process rather than held per call;
        /// any method of the partial class that sets it changes what the others see.
        /// </summary>
        private static bool mIsPost { get; set; }
        private static bool mRePost { get; set; }

        /// <summary>
        /// Static tax type IDs shared across the process; like the flags above, one value serves
        /// all callers until it is reassigned.
        /// </summary>
        private static int mOldAccTaxTypeID { get; set; }
        private static int mOldTaxTypeID { get; set; }
        private static int mOldLongTaxTypeID { get; set; }

        /// <summary>
        /// Cuts the name to at most 100 characters. A null pName throws.
        /// </summary>
        private static string trimName(string pName)
        {
            // A 150-character name comes back as its first 100 characters; a name of exactly 100
            // characters or fewer is returned unchanged.
            if (pName.Length > 100)
            {
                pName = pName.Substring(0, 100);
            }
            return pName;
        }

        /// <summary>
        /// Seeds the first period: every open row up to pDateCreated is closed as 0 unless it still
        /// carries an open balance, in which case it is tagged 1. The export row is inserted with
        /// zero totals, the transaction is committed, and UpdateBalances fills in the figures. The
        /// result is the insert's success followed by UpdateBalances' result, or false after any
        /// exception.
        /// </summary>
        public static bool Create(DateTime pDateCreated,int pUserID)
        {
            // Create is a no-op if any close exists, so it only ever seeds the first period. It
            // returns true in that case.
            if (SBase.Utils.CountRows("SdlAccountingExports") > 0)
                return true;

            // Stays false unless the final insert affects exactly one row; a commit then replaces
            // it with UpdateBalances' result.
            bool vResult = false;
            string vSQL;

            // Left null until BeginTransaction succeeds, so the catch block can tell whether there
            // is anything to roll back.
            DbTransaction vTrans = null;
            IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler();
            try
            {
                vTrans = vDatabase.BeginTransaction();
                // Fixed at 1 and not read from the table, because the row count check above
                // guarantees that no earlier period exists.
                int vAccountingExportID = 1;
                
                // Ensure all previous transactions are set to be closed (Exported=0)
                vSQL = "UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IssueDate<= @Date AND ReservationID IS NULL AND AccountID IS NULL AND IsCancelled=" + DatabaseHandler.SQLBoolean(false);
                // Each statement that names @Date gets its own AddParameter after CreateCommand;
                // statements without @Date add no parameter. This first statement touches only
                // invoices tied to neither a reservation nor an account.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Marks the first close only for invoices still open after both balances are
                // netted up to @Date. The first subquery sums the invoice's non-cancelled links,
                // where allocations count only if created and effective on or before @Date. The
                // second sums the customer's account, or the reservation and contact pair, up to
                // @Date. An invoice is tagged with export 1 only when both sums are non-zero. A
                // NULL sum compares as unknown, so an invoice with no links is not tagged here.
                vSQL = "UPDATE SdInvoices SET SdInvoices.Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE SdInvoices.Pastel_ExportID IS NULL AND SdInvoices.IssueDate<=@Date AND SdInvoices.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND ((SELECT CAST(SUM(SxInvoiceTransaction.Amount) as decimal(12,2)) FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID=SdInvoices.InvoiceID AND (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(false) + " OR (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.TransactionID in (select TransactionID from SdTransactions where ((ExpenseTypeID is not null and DateEffective<=@Date) or (PaymentTypeID is not null and BankDate<=@Date)))))) <> 0) AND ((SELECT CAST(SUM(SdTransactions.Amount) as decimal(12,2)) FROM SdTransactions WHERE SdTransactions.Cancel_TransactionID IS NULL AND ((SdTransactions.PaymentTypeID is null and SdTransactions.DateEffective<=@Date) or (SdTransactions.PaymentTypeID is not null and SdTransactions.BankDate<=@Date)) AND ((SdInvoices.AccountID is not null and SdTransactions.AccountID = SdInvoices.AccountID) or (SdTransactions.AccountID is null and ISNULL(SdTransactions.ReservationID, -1) = ISNULL(SdInvoices.ReservationID, -1) AND ISNULL(SdTransactions.ContactID, -1) = ISNULL(SdInvoices.ContactID, -1)))) <> 0)";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Transactions linked to invoices that got export 1 are set to 0, not 1. The
                // invoice carries the open balance into the first close, so its linked payments
                // must not be counted again.
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=" + vAccountingExportID.ToString() + ") AND (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(false) + " OR (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " and SxInvoiceTransaction.DateCreated<=@Date)))";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Close remaining invoices up to this accounting date
                vSQL = "UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IssueDate<=@Date AND IsCancelled=" + DatabaseHandler.SQLBoolean(false);
                // Runs after the export-1 tagging, so it closes only what that step left NULL. For
                // example, a paid-up invoice whose links sum to 0.00 is closed here, and so is an
                // invoice with no links, whose SUM is NULL. Invoices issued after @Date stay open.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Handle cancelled invoice and transactions
                vSQL = "UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IsCancelled=" + DatabaseHandler.SQLBoolean(true);
                // Cancelled invoices are closed whatever their issue date, so this statement has
                // no @Date parameter.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                // The next three statements fan out from closed invoices: first to their links,
                // then to the transactions on those links, then to every other link of those
                // transactions. Each step reads the zeros written by the step before it, so they
                // must run in this order.
                vSQL = "UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0)";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0))";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE SdTransactions.Pastel_ExportID=0)";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();

                // Payments effective after this date but banked before it
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND DateEffective>@Date AND BankDate<=@Date";
                // A payment effective after the close date but banked on or before it goes into
                // period 1. For example, with a close on the 31st, a payment effective on the 2nd
                // of the next month and banked on the 30th is tagged 1.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Payments banked before this date that are related to invoices issued after it or exported in this export
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND BankDate<=@Date AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND (SdInvoices.IssueDate > @Date OR SdInvoices.Pastel_ExportID = 1)))";
                // Payments already set to 0 by the linked-transaction steps are skipped because
                // only NULL rows are touched. This catches the remaining banked payments whose
                // invoice lies after the close or is itself in period 1.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Left over payment transactions that have no invoices and an open balance

                vSQL = "UPDATE SdTransactions SET SdTransactions.Pastel_ExportID=" + vAccountingExportID.ToString() +
                       " WHERE SdTransactions.Pastel_ExportID IS NULL AND SdTransactions.Cancel_transactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.BankDate<=@Date and (SdTransactions.AccountID IS NOT NULL OR SdTransactions.ReservationID IS NOT NULL)" +
                       " and SdTransactions.Transactionid not in (select sxinvoicetransaction.transactionid from sxinvoicetransaction where sxinvoicetransaction.iscancelled=" + DatabaseHandler.SQLBoolean(false) + ")" +
                       " AND ((SdTransactions.ReservationID IS NULL) OR (SdTransactions.ReservationID NOT IN (SELECT ReservationID FROM SdReservations WHERE IsActive = " + DatabaseHandler.SQLBoolean(false) + ")))" +
                       " AND ((SELECT CAST(SUM(T.Amount) as decimal(12,2)) FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND ((T.PaymentTypeID is null and DateEffective<=@Date) or (T.PaymentTypeID is not null and T.BankDate<=@Date)) AND ((SdTransactions.AccountID is not null and T.AccountID = SdTransactions.AccountID) or (T.AccountID is null and ISNULL(T.ReservationID, -1) = ISNULL(SdTransactions.ReservationID, -1) AND ISNULL(T.ContactID, -1) = ISNULL(SdTransactions.ContactID, -1)))) <> 0)";

                // Tags an unlinked payment banked by @Date that belongs to an account or to a
                // reservation that is not inactive, when the netted balance of that account or
                // reservation and contact pair is non-zero. For example, an account with 300.00 of
                // charges and a 200.00 unlinked payment nets to 100.00, so the payment is tagged
                // 1. If the amounts net to 0.00, the payment stays NULL and may be closed as 0 by
                // the sweep below.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();


                // Ensure all Supplier Invoices are closed up to and including this date
                vSQL = "UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND DateTimeReceived<=@Date";
                // Every goods-received header up to the date is closed as 0, with no supplier
                // filter, unlike the filter Close applies.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Ensure remaining transactions are set to be closed (Exported=0)
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + ") AND ((PaymentTypeID IS NULL) OR (PaymentTypeID IS NOT NULL AND BankDate<=@Date))";
                // Sweeps only unlinked transactions. A non-payment closes once it is effective by
                // @Date, and a payment also needs its BankDate by @Date. Linked transactions left
                // NULL by the steps above stay open.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Resync with this application
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND (SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeader.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeaderNonTax.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeaderZeroTax.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.GiftVoucherExpenseTypeID.ToString() + ")";
                // Voucher expense types from SdlCache are closed by DateEffective alone, whether
                // or not they are linked to an invoice.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Credit notes on invoices that are already exported are closed as well
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateEffective<=@Date AND SdTransactions.ExpenseTypeID=" + SdlCache.MiscellaneousFees.ToString() +
                       " AND SdTransactions.CreditNote_InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.Pastel_ExportID > 0 AND I.Pastel_ExportID <= " + vAccountingExportID.ToString() + ")";
                // With the ID at 1, the range check picks only credit-note miscellaneous fees
                // whose invoice was tagged 1 in this run.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                
                //Don't have split payments
                vSQL = "update X set Pastel_ExportID=0 from SxInvoiceTransaction X inner join SdTransactions T on X.TransactionID=T.TransactionID where X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " and T.PaymentTypeID is not null and T.Cancel_TransactionID is null and X.InvoiceID in (select SxInvoiceTransaction.InvoiceID from SxInvoiceTransaction where SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " group by SxInvoiceTransaction.InvoiceID having COUNT(*) = 1)";
                // Has no Pastel_ExportID IS NULL filter, so it overwrites links already tagged. An
                // invoice with exactly one non-cancelled link of any kind has that link set to 0
                // when it is a payment, while an invoice with two or more links is left as it is.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();

                // Create record
                vSQL = "INSERT INTO SdlAccountingExports " +
                       "(AccountingExportID,DateClosed,UserID,OpenBalance,Sales,Payments,Expenses,CloseBalance) " +
                       "SELECT " + vAccountingExportID.ToString() + ",@Date," + pUserID.ToString() +
                       ",0,0,0,0,0";
                // The totals start at zero and UpdateBalances computes them after the commit.
                // Exactly one inserted row counts as success, and anything else rolls back every
                // UPDATE above.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vResult = (vDatabase.ExecuteNonQuery() == 1);
                
                if (vTrans != null)
                {
                    if (vResult)
                    {
                        vTrans.Commit();
                        // UpdateBalances runs outside the transaction, after the commit. If it
                        // fails, the export row stays and the method returns false.
                        vResult = UpdateBalances(vAccountingExportID);
                        SBase.Utils.WriteLog("CLOSE AND POST SAVED AND COMMIT", SBase.Utils.LogType.SaveError, false);
                    }
                    else
                    {
                        vTrans.Rollback();
                        SBase.Utils.WriteLog("CLOSE AND POST NOT SAVED AND ROLLBACK", SBase.Utils.LogType.SaveError, false);
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from the chain rolls back all the UPDATEs and returns false, even
                // when vResult had already been set.
                if (vTrans != null)
                {
                    vTrans.Rollback();
                    SBase.Utils.WriteLog("CLOSE AND POST NOT SAVED AND ROLLBACK --- " + e.ToString(), SBase.Utils.LogType.SaveError, false);
                }
                SBase.Utils.WriteLog(e, SBase.Utils.LogType.Error);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the return in the catch block, so the handle
                // is released whether or not the close was saved.
                if (vDatabase != null)
                    vDatabase.Dispose();
            }
            return vResult;
        }

        /// <summary>
        /// NoInlining keeps Close as its own stack frame, so StackFrame(1) below names the real
        /// caller. Close builds the next period: it invoices POS history and checks taxes before
        /// the transaction, tags rows with MAX+1 inside the transaction, writes tax IDs, inserts
        /// the period row with the previous CloseBalance carried forward, commits, and then
        /// refreshes balances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public static bool Close(DateTime pDateCreated,int pUserID)
        {
            // Only one close is allowed per exact DateClosed value. Two closes that differ only in
            // the time of day are both accepted.
            if (SBase.Utils.CountRows("SdlAccountingExports", pDateCreated, "WHERE DateClosed=@Date", "@Date") > 0)
            {
                // The duplicate attempt is logged and refused before any work is done, so nothing
                // is invoiced or tagged.
                SBase.Utils.WriteLog("Attempted to save duplicate close - " + pDateCreated.ToString(), Utils.LogType.Error, false);
                return false;
            }
                
            string vSQL;
            // The read value is incremented to give the new period, or 0 becomes 1 when no row is
            // read. For example, a MAX of 7 gives period 8.
            int vAccountingExportID = 0;
            bool vResult = false;

            DbTransaction vTrans = null;

            // Passed by ref first to Taxes and then to setTaxTypeID, so the identifier produced by
            // the check is the one used when the tax IDs are written.
            string vTaxDiscrepancyID = string.Empty;

            // Frame 1 is the method that called Close, and its name is logged before anything else
            // runs.
            string vCallingMethodName = new StackFrame(1, true).GetMethod().Name;
            Utils.WriteLog(vCallingMethodName, Utils.LogType.SaveError, false);
            
            IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler();
            try
            {
                // POS history is invoiced before the transaction starts. If a later step fails,
                // those invoices are not rolled back.
                if (!(SdhReservation.InvoiceAllPOSHistory(SdlAccountingExports.GetLastClosedAccountingDate(), pDateCreated, pUserID)))
                {
                    Utils.WriteLog("Could not invoice POS history", Utils.LogType.Error, false);
                    return false;
                }

                // Taxes fills this array with discrepancies; it is not read again in this method.
                JArray vTaxDiscrepanties = new JArray();

                // The tax check runs before the transaction begins, and a failure stops the close
                // before anything is tagged.
                if (!SdlAccountingExports.Taxes(ref vTaxDiscrepanties, ref vTaxDiscrepancyID, false))
                {
                    return false;
                }


                // Begun only after both pre-checks pass. The early returns above leave vTrans
                // null, so the catch and finally blocks have nothing to roll back.
                vTrans = vDatabase.BeginTransaction();

                // Get new accounting id
                vSQL = "SELECT MAX(AccountingExportID) FROM SdlAccountingExports";
                // The MAX is read inside the transaction, and the new ID is used in every UPDATE
                // that follows as well as in the insert.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    if (vReader.Read())
                        vAccountingExportID = vDatabase.SQLGetId(vReader, 0);
                }
                vAccountingExportID++;
                Utils.WriteLog("BackEnd BEGIN TRANSACTION Close - (" + vAccountingExportID.ToString() + ") " + pDateCreated.ToString(), Utils.LogType.Error, false);

                // This call takes no vTrans, so its work is outside this transaction. Returning
                // here also leaves vTrans open and not rolled back; it is only disposed with
                // vDatabase.
                if (!(invoiceAllCancellationFees(pUserID)))
                {
                    return false;
                }

                // Handle cancelled invoice and transactions
                vSQL = "UPDATE SdInvoices SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND IsCancelled=" + DatabaseHandler.SQLBoolean(true);
                // Unlike Create, this closes only cancelled invoices and their links; transactions
                // on those links are not set to 0 here.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SxInvoiceTransaction SET Pastel_ExportID=0 WHERE Pastel_ExportID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=0)";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                // Start with back office invoices
                vSQL = "UPDATE SdInvoices SET SdInvoices.Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE SdInvoices.Pastel_ExportID IS NULL AND SdInvoices.IssueDate<=@Date AND SdInvoices.IsCancelled=" + DatabaseHandler.SQLBoolean(false);
                // Every non-cancelled open invoice issued by @Date joins this period, with none of
                // the balance test that Create uses.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID=" + vAccountingExportID.ToString() + "))";
                // Unallocated links pull their transactions into the period of the invoice tagged
                // just above, with no date check on the transaction.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();
                // Allocated expense links are tagged only when the invoice is already exported in
                // any period, including this one. This is why the invoice step must come first.
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " AND ExpenseTypeID IS NOT NULL AND DateEffective<=@Date AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0))";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                // Now handle all the transactions left over
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND PaymentTypeID IS NOT NULL AND DateCreated<=@Date";
                // Remaining payments are selected by DateCreated, not BankDate as Create does, so
                // a payment entered by the close date joins this period even if banked later.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                // Payment links are tagged only once both the transaction and the invoice carry a
                // positive export ID, so these steps depend on the order they run in.
                vSQL = "UPDATE SxInvoiceTransaction SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND DateCreated<=@Date AND IsPayment=" + DatabaseHandler.SQLBoolean(true) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE (SdTransactions.Pastel_ExportID > 0) AND SdTransactions.Cancel_transactionID IS NULL AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0))";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND ExpenseTypeID IS NOT NULL AND DateCreated<=@Date AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandler.SQLBoolean(true) + ") AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + ") AND SdTransactions.ExpenseTypeID<>" + SdlCache.MiscellaneousFees.ToString() + " AND SdTransactions.ExpenseTypeID<>" + SdlCache.BirdFeeExpenseTypeID.ToString() + " AND SdTransactions.ExpenseTypeID<>" + SdlCache.VoucherHeader.ToString() + " AND SdTransactions.ExpenseTypeID<>" + SdlCache.VoucherHeaderNonTax.ToString() + " AND SdTransactions.ExpenseTypeID<>" + SdlCache.VoucherHeaderZeroTax.ToString() + " AND SdTransactions.ExpenseTypeID<>" + SdlCache.GiftVoucherExpenseTypeID.ToString();
                // Takes refund-showing expense types that have no live link. It excludes
                // miscellaneous fees, bird fees and the four voucher types, which either have
                // their own steps below or are not tagged by this close.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                // -----------------------------------------------------------
                // Resync voucher data with this App and POS data.
                // -----------------------------------------------------------
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateCreated<=@Date AND (SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeader.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeaderNonTax.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.VoucherHeaderZeroTax.ToString() + " OR SdTransactions.ExpenseTypeID=" + SdlCache.GiftVoucherExpenseTypeID.ToString() + ")";
                // Vouchers are tagged by DateCreated whether or not they are linked to an invoice.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND DateCreated<=@Date AND SdTransactions.ExpenseTypeID=" + SdlCache.MiscellaneousFees.ToString() + " AND SdTransactions.CreditNote_InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.Pastel_ExportID > 0 AND I.Pastel_ExportID <= " + vAccountingExportID.ToString() + ")";
                // The upper bound equals the current ID, so a credit note on an invoice tagged
                // earlier in this same run is included.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                // This catches late allocations against invoices closed in earlier periods. The
                // strict < keeps it apart from the current-period step above.
                vSQL = "UPDATE SdTransactions SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND Cancel_transactionID IS NULL AND ExpenseTypeID IS NOT NULL AND DateEffective<=@Date AND SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.Pastel_ExportID IS NULL AND SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND SxInvoiceTransaction.DateCreated<=@Date AND SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0 AND SdInvoices.Pastel_ExportID < " + vAccountingExportID.ToString() + "))";
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                vSQL = "UPDATE SxInvoiceTransaction SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND DateCreated<=@Date AND IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " AND SxInvoiceTransaction.TransactionID IN (SELECT SdTransactions.TransactionID FROM SdTransactions WHERE (SdTransactions.Pastel_ExportID > 0) AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.Cancel_transactionID IS NULL) AND SxInvoiceTransaction.InvoiceID IN (SELECT SdInvoices.InvoiceID FROM SdInvoices WHERE SdInvoices.Pastel_ExportID > 0 AND SdInvoices.Pastel_ExportID < " + vAccountingExportID.ToString() + ")";
                // Tags the links of the transactions picked up just above. For example, an invoice
                // closed in period 3 with an allocation created during period 5 has both the
                // expense transaction and its link tagged 5.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();
                // Goods received from the venue's own account are excluded. Those rows stay NULL
                // and are never closed by this method.
                vSQL = "UPDATE SdlGoodsReceivedHeader SET Pastel_ExportID=" + vAccountingExportID.ToString() + " WHERE Pastel_ExportID IS NULL AND DateTimeReceived<=@Date AND SupplierID IS NOT NULL AND SupplierID <> " + SdlCache.ActiveVenue.AccountID.ToString(); // Set Closed
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vDatabase.ExecuteNonQuery();

                // Tax IDs are written inside the same transaction, so a failure throws and rolls
                // back the whole close.
                if (!(SdlAccountingExports.setTaxTypeID(vAccountingExportID, vDatabase, vTrans, false, ref vTaxDiscrepancyID)))
                {
                    throw new Exception("Could not save taxes");
                }
                            
                //Don't have split payments
                vSQL = "update X set Pastel_ExportID=0 from SxInvoiceTransaction X inner join SdTransactions T on X.TransactionID=T.TransactionID where X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " and T.PaymentTypeID is not null and T.Cancel_TransactionID is null and X.InvoiceID in (select SxInvoiceTransaction.InvoiceID from SxInvoiceTransaction where SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " group by SxInvoiceTransaction.InvoiceID having COUNT(*) = 1)";
                // Runs after all tagging, so it also resets to 0 single payment links that were
                // given the current ID a few steps earlier.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.ExecuteNonQuery();

                // Get last accounting and carry forward
                vSQL = "INSERT INTO SdlAccountingExports " +
                       "(AccountingExportID,DateClosed,UserID,OpenBalance,Sales,Payments,Expenses,CloseBalance) " +
                       "SELECT " + vAccountingExportID.ToString() + ",@Date," + pUserID.ToString() +
                       ",(SELECT ISNULL(CloseBalance,0) FROM SdlAccountingExports WHERE AccountingExportID=" + (vAccountingExportID - 1).ToString() + "),0,0,0,0";
                // OpenBalance copies the previous period's CloseBalance, so a CloseBalance of
                // 1250.00 in period 7 opens period 8 at 1250.00. ISNULL covers a NULL CloseBalance
                // on that row; if no row with ID minus one exists, the subquery itself yields
                // NULL.
                vDatabase.CreateCommand(vSQL, vTrans);
                vDatabase.SetCommandTimeout(0);
                vDatabase.AddParameter("@Date", DbType.DateTime, pDateCreated, ParameterDirection.Input);
                vResult = (vDatabase.ExecuteNonQuery() == 1);

                if (vTrans != null)
                {
                    if (vResult)
                    {
                        vTrans.Commit();
                        Utils.WriteLog("BackEnd COMMIT Close - (" + vAccountingExportID.ToString() + ") " + pDateCreated.ToString(), Utils.LogType.Error, false);
                        // Balances are refreshed after the commit. A false result here still
                        // leaves the close saved.
                        vResult = UpdateBalances(vAccountingExportID);
                    }
                    else
                    {
                        vTrans.Rollback();
                        Utils.WriteLog("BackEnd ROLLBACK Close - (" + vAccountingExportID.ToString() + ") " + pDateCreated.ToString(), Utils.LogType.Error, false);
                    }
                }

            }
            catch (Exception vEx)
            {

                // The logged ID is still 0 when the failure happens before the MAX read has run.
                if (vTrans != null)
                {
                    vTrans.Rollback();
                    Utils.WriteLog("BackEnd CATCH ROLLBACK Close - (" + vAccountingExportID.ToString() + ") " + pDateCreated.ToString(), Utils.LogType.Error, false);
                }
                SBase.Utils.WriteLog(vEx, SBase.Utils.LogType.Error);
                return false;
            }
            finally
            {
                if (vDatabase != null)
                    vDatabase.Dispose();
            }


            return vResult;
        }

        /// <summary>
        /// Returns true only after every period from 1 to the last ID is updated. When the last ID
        /// is 0 or less, the loop does not run and the method returns true at once.
        /// </summary>
        public static bool RecalcBalances()
        {
            var vLastAccountingID = GetLastAccountingID();
            // Balances are rebuilt in ID order, starting at 1, because each period's open balance
            // depends on the one before it. The loop stops at the first failure, so later periods
            // are left as they were.
            for (var vLoop = 1; vLoop <= vLastAccountingID; vLoop++)
            {
                // For example, with a last ID of 3, UpdateBalances runs for 1, 2 and 3 in turn; if
                // it fails for 2, period 3 is never recalculated and the method returns false.
                if (!UpdateBalances(vLoop))
                    return false;
            }
            return true;
        }

    }
}
