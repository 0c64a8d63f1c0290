using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>The id of the latest close, -1 when there is none.</summary>
        public static int GetLastAccountingID()
        {
            using (IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler())
            {
                vDatabase.CreateCommand("SELECT MAX(AccountingExportID) FROM SdlAccountingExports", null);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    return vReader.Read() ? vDatabase.SQLGetId(vReader, 0) : -1;
                }
            }
        }

        /// <summary>The date of the latest close; SqlDateTime.MinValue when there is none.</summary>
        public static DateTime GetLastClosedAccountingDate()
        {
            using (IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler())
            {
                vDatabase.CreateCommand("SELECT MAX(DateClosed) FROM SdlAccountingExports", null);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    return vReader.Read() ? vDatabase.SQLGetDateTime(vReader, 0) : SqlDateTime.MinValue.Value;
                }
            }
        }

        /// <summary>
        /// Works out the balances of a close from the rows tagged with its id: the open balance is
        /// the close balance of the period before (0 for the first), sales are what its invoices
        /// charge less their linked payments that Create tagged 0 (the invoice carries them), payments
        /// its live payments, expenses its goods received; the close balance is the open balance
        /// with the sales and payments.
        /// </summary>
        public static bool UpdateBalances(int pAccountingExportID)
        {
            try
            {
                using (IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler())
                {
                    decimal vOpen, vSales, vPayments, vExpenses;
                    vDatabase.CreateCommand("SELECT (SELECT CloseBalance FROM SdlAccountingExports WHERE AccountingExportID=@PreviousID)," +
                        "(SELECT SUM(X.Amount) FROM SxInvoiceTransaction X INNER JOIN SdInvoices I ON I.InvoiceID=X.InvoiceID WHERE I.Pastel_ExportID=@ID AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND (X.IsPayment=" + DatabaseHandler.SQLBoolean(false) + " OR X.TransactionID IN (SELECT TransactionID FROM SdTransactions WHERE Pastel_ExportID=0)))," +
                        "(SELECT SUM(Amount) FROM SdTransactions WHERE Pastel_ExportID=@ID AND Cancel_TransactionID IS NULL AND PaymentTypeID IS NOT NULL)," +
                        "(SELECT SUM(TotalAmount) FROM SdlGoodsReceivedHeader WHERE Pastel_ExportID=@ID)", null);
                    vDatabase.AddParameter("@PreviousID", DbType.Int32, pAccountingExportID - 1, ParameterDirection.Input);
                    vDatabase.AddParameter("@ID", DbType.Int32, pAccountingExportID, ParameterDirection.Input);
                    using (DbDataReader vReader = vDatabase.ExecuteReader())
                    {
                        vReader.Read();
                        vOpen = vDatabase.SQLGetDecimal(vReader, 0);
                        vSales = vDatabase.SQLGetDecimal(vReader, 1);
                        vPayments = vDatabase.SQLGetDecimal(vReader, 2);
                        vExpenses = vDatabase.SQLGetDecimal(vReader, 3);
                    }

                    vDatabase.CreateCommand("UPDATE SdlAccountingExports SET OpenBalance=@Open,Sales=@Sales,Payments=@Payments,Expenses=@Expenses,CloseBalance=@Close WHERE AccountingExportID=@ID", null);
                    vDatabase.AddParameter("@Open", DbType.Decimal, vOpen, ParameterDirection.Input);
                    vDatabase.AddParameter("@Sales", DbType.Decimal, vSales, ParameterDirection.Input);
                    vDatabase.AddParameter("@Payments", DbType.Decimal, vPayments, ParameterDirection.Input);
                    vDatabase.AddParameter("@Expenses", DbType.Decimal, vExpenses, ParameterDirection.Input);
                    vDatabase.AddParameter("@Close", DbType.Decimal, vOpen + vSales + vPayments, ParameterDirection.Input);
                    vDatabase.AddParameter("@ID", DbType.Int32, pAccountingExportID, ParameterDirection.Input);
                    return vDatabase.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception vEx)
            {
                SBase.Utils.WriteLog(vEx, SBase.Utils.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// The tax check before a close: each live transaction not yet exported (with pRePost,
        /// exported ones too) whose tax is not the tax its rate gives on its amount goes into
        /// pTaxDiscrepancies, and pTaxDiscrepancyID lists their ids. False when there is any.
        /// </summary>
        public static bool Taxes(ref JArray pTaxDiscrepancies, ref string pTaxDiscrepancyID, bool pRePost)
        {
            List<string> vIDs = new List<string>();
            using (IDatabase vDatabase = DatabaseHandler.GetDatabaseHandler())
            {
                vDatabase.CreateCommand("SELECT TransactionID,Amount,Tax1,ROUND(Amount*Tax1Perc/(100+Tax1Perc),2) FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND Tax1ID IS NOT NULL" +
                    (pRePost ? "" : " AND Pastel_ExportID IS NULL") + " AND Tax1<>ROUND(Amount*Tax1Perc/(100+Tax1Perc),2) ORDER BY TransactionID", null);
                using (DbDataReader vReader = vDatabase.ExecuteReader())
                {
                    while (vReader.Read())
                    {
                        JObject vDiscrepancy = new JObject();
                        vDiscrepancy["TransactionID"] = vDatabase.SQLGetId(vReader, 0);
                        vDiscrepancy["Amount"] = vDatabase.SQLGetDecimal(vReader, 1);
                        vDiscrepancy["Tax"] = vDatabase.SQLGetDecimal(vReader, 2);
                        vDiscrepancy["ExpectedTax"] = vDatabase.SQLGetDecimal(vReader, 3);
                        pTaxDiscrepancies.Add(vDiscrepancy);
                        vIDs.Add(vDatabase.SQLGetId(vReader, 0).ToString());
                    }
                }
            }
            pTaxDiscrepancyID = string.Join(",", vIDs);
            return vIDs.Count == 0;
        }

        /// <summary>
        /// Invoices, on a connection of its own, the charges left on cancelled (inactive)
        /// reservations that are on no invoice yet: one invoice per reservation.
        /// </summary>
        private static bool invoiceAllCancellationFees(int pUserID)
        {
            return SdhReservation.InvoiceTransactions("ReservationID", "PaymentTypeID IS NULL AND ExpenseTypeID IS NOT NULL AND ReservationID IN (SELECT SdReservations.ReservationID FROM SdReservations WHERE SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(false) + ")", SqlDateTime.MinValue.Value, SqlDateTime.MaxValue.Value, pUserID);
        }

        /// <summary>
        /// Gives the taxed transactions of a close the accounting tax type of their tax (the long
        /// stay one for long stays), on the caller's connection and transaction. False, with the
        /// ids in pTaxDiscrepancyID, when a tax has no tax type.
        /// </summary>
        private static bool setTaxTypeID(int pAccountingExportID, IDatabase pDatabase, DbTransaction pTransaction, bool pIsPost, ref string pTaxDiscrepancyID)
        {
            pDatabase.CreateCommand("UPDATE SdTransactions SET TaxTypeID=(SELECT CASE WHEN SdTransactions.IsLongStay=" + DatabaseHandler.SQLBoolean(true) + " THEN SdlTaxes.LongTaxTypeID ELSE SdlTaxes.TaxTypeID END FROM SdlTaxes WHERE SdlTaxes.TaxID=SdTransactions.Tax1ID) WHERE Pastel_ExportID=@ID AND Tax1ID IS NOT NULL", pTransaction);
            pDatabase.SetCommandTimeout(0);
            pDatabase.AddParameter("@ID", DbType.Int32, pAccountingExportID, ParameterDirection.Input);
            pDatabase.ExecuteNonQuery();

            List<string> vIDs = new List<string>();
            pDatabase.CreateCommand("SELECT TransactionID FROM SdTransactions WHERE Pastel_ExportID=@ID AND Tax1ID IS NOT NULL AND TaxTypeID IS NULL", pTransaction);
            pDatabase.AddParameter("@ID", DbType.Int32, pAccountingExportID, ParameterDirection.Input);
            using (DbDataReader vReader = pDatabase.ExecuteReader())
            {
                while (vReader.Read())
                    vIDs.Add(pDatabase.SQLGetId(vReader, 0).ToString());
            }
            pTaxDiscrepancyID = string.Join(",", vIDs);
            return vIDs.Count == 0;
        }
    }
}
