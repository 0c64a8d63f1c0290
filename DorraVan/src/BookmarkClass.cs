/*
 * Fills the bookmarks of the active Word document with a debtor statement. LoadStatementBookMarks
 * walks the document's bookmarks. It writes a tab-separated column heading at "Heading", and at
 * "Details" it writes statement rows built from the debtor's invoices, payment allocations,
 * payments, expenses and paid commissions. Each row is appended through repeated
 * Selection.InsertAfter calls after the bookmark is selected. A running balance is carried from
 * the invoice rows into the unallocated payment and expense rows. The statement type and date
 * range decide which rows appear, through the mayNotShow overloads, and the accumulated balance is
 * passed to addHyperlinks before the same Word application is returned.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using SdlBase.SemperWCF;
using SdlBase.SemperWCF.Structs;
using System.Data.SqlTypes;
using System.Linq;
using SdlBase.Enums;

namespace DorraVan
{
	/// <summary>
	/// This class is used to set up the debtor loaded data to the relevant Word Bookmarks.
	/// </summary>
    public partial class BookmarkClass
    {
        /// <summary>
        /// Declare Class Variables
        /// </summary>
        private SdhReservation mRes;
        /// <summary>
        /// This method takes the loaded debtor aggregate and creates the chosen statment
        /// if called by Debtor Statements.
        /// </summary>
        /// <param name="pWordApp">The applicationin interop.</param>
        /// <param name="pBalance">The current balance</param>
        /// <param name="pUnAllocated">The Un Allocated balance statement line item</param>
        /// <param name="pDebtor">The Debtor.</param>
        /// <param name="pStatementType">The type of statement.</param>
        /// <param name="pStartDate">The start date for the statement</param>
        /// <param name="pEndDate">The end date for the statement</param>
        /// <param name="pRes">The Reservation.</param>
        /// <returns></returns>
        public Microsoft.Office.Interop.Word.Application LoadStatementBookMarks(Microsoft.Office.Interop.Word.Application pWordApp
            , decimal pBalance
            , decimal pUnAllocated
            , SdhDebtor pDebtor
            , SulWordStatementClass.StatementType pStatementType
            , DateTime pStartDate
            , DateTime pEndDate
            , SdhReservation pRes
            , int pAccountID
            , int pContactID)
        {
            // The incoming balance and unallocated values are overwritten with zero, so both
            // totals are built only from the rows this method writes. pBalance ends up as the
            // value handed to addHyperlinks at the end.
            pBalance = 0;
            pUnAllocated = 0;
            // allocated is shared scratch state for the whole method and is reset before each
            // payment or expense it sums.
            decimal allocated;
            allocated = 0;
            // Bookmarks are handled by name. Only "Heading" and "Details" receive text, and any
            // other bookmark is passed over. The heading's five labels must stay in step with the
            // five tab-separated cells that the invoice rows write.
            foreach (Microsoft.Office.Interop.Word.Bookmark wBookmark in pWordApp.ActiveDocument.Bookmarks)
            {
                switch (wBookmark.Name)
                {
                    case "Heading":
                        // Selecting the bookmark puts the Word selection on it. Each
                        // Selection.InsertAfter then adds text at the end of the selection and
                        // widens the selection to cover it, so successive calls append in call
                        // order.
                        wBookmark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        // Character 9 is a tab, which splits the labels into the document's
                        // tab-stop columns: Date, Invoice #, Description, Amount and Balance.
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Invoice #");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Balance");
                        break;
                    case "Details":
                        // All detail text follows this selection, so the sections below appear on
                        // the statement in code order: invoices, unallocated payments, uninvoiced
                        // expenses, then, for non-Current statements, the allocation breakdown and
                        // paid commissions.
                        wBookmark.Select();
                        // With no debtor, the Details bookmark is selected but nothing is written,
                        // and pBalance stays zero.
                        if (pDebtor != null)
                        {
                            // mInvList collects, without duplicates, the IDs of invoices listed in
                            // the allocation breakdown section.
                            List<int> mInvList = new List<int>();
                            // cBalance is the running balance shown in the last column. It starts
                            // at zero and is carried from the invoice rows into the unallocated
                            // payment and expense rows, but not into the breakdown or commission
                            // rows.
                            decimal cBalance;
                            cBalance = 0;

                            // When the invoice list is null, the invoice rows are skipped and the
                            // later sections start from a running balance of zero.
                            if (pDebtor.DebtorInvoices != null)
                            {
                                // The sorted list is assigned back to the debtor, so the invoices
                                // stay ordered by ID for the breakdown section further down as
                                // well as for this loop.
                                pDebtor.DebtorInvoices = pDebtor.DebtorInvoices.OrderBy(I => I.mInvoiceID).ToList();
                                for (int i = 0; i < pDebtor.DebtorInvoices.Count; i++)
                                {
                                    DebtorInvoice mInv = pDebtor.DebtorInvoices[i];

                                    // For an account debtor (account ID above zero and no
                                    // reservation ID), an invoice is dropped when mayNotShow
                                    // rejects its balance for this statement type; the empty
                                    // branch just skips it. Reservation debtors skip this test and
                                    // go straight to the date test.
                                    if (pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0 && mayNotShow(mInv.balance, pStatementType))
                                    {
                                    }
                                    else
                                    {
                                        // The date test checks the invoice date against the
                                        // statement range, with false passed where expense rows
                                        // pass their credit-note flag.
                                        if (!mayNotShow(mInv.mDate, pStartDate, pEndDate, false, pStatementType))
                                        {
                                            // Invoices with an ID of zero or less are neither
                                            // printed nor added to pBalance.
                                            if (mInv.mInvoiceID > 0)
                                            {
                                                decimal aAmount;
                                                aAmount = 0;

                                                if (pDebtor.PaymentAllocations != null)
                                                {
                                                    // The first pass only sums the allocations against
                                                    // this invoice, to get the net amount that account
                                                    // debtors are shown. The second pass below prints them.
                                                    foreach (DebtorTrans pa in pDebtor.PaymentAllocations)
                                                    {
                                                            // Allocations are matched to the invoice by invoice
                                                            // ID, whichever payment or expense they came from.
                                                            if (pa.mInvoiceID == mInv.mInvoiceID)
                                                            {
                                                                aAmount += pa.mAmount;
                                                            }
                                                      
                                                    }
                                                }
                                                // total is the figure printed in the Amount column
                                                // and added to the running balance.
                                                decimal total;
                                                total = mInv.mTotal;
                                                // Only account debtors show the invoice net of its
                                                // allocations. Example: a total of 500.00 with
                                                // allocations of -200.00 gives an Amount of 300.00.
                                                // Reservation debtors show the full 500.00.
                                                if (pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0)
                                                {
                                                    total += aAmount;
                                                }
                                                // Example for a reservation debtor with a 500.00
                                                // invoice and a -200.00 allocation, starting from 0:
                                                // the invoice row shows 500.00 with balance 500.00,
                                                // then the allocation row shows -200.00 with balance
                                                // 300.00. An account debtor gets an invoice row of
                                                // 300.00 with balance 300.00, and its allocation row
                                                // repeats the balance 300.00.
                                                cBalance += total;
                                                // Character 13 is a paragraph mark. Each invoice
                                                // therefore starts with a title line reading
                                                // "Invoice" plus its ID, followed by the tabbed row
                                                // in its own paragraph.
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                pWordApp.Selection.InsertAfter("Invoice " + mInv.mInvoiceID.ToString());
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                              
                                                // SqlDateTime.MinValue stands for no date and prints
                                                // an empty date cell. Other dates print as a
                                                // two-digit day, the full month name and a two-digit
                                                // year.
                                                pWordApp.Selection.InsertAfter(mInv.mDate != SqlDateTime.MinValue.Value ?  mInv.mDate.ToString("dd MMMM yy") : "");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                // The ID is padded with spaces to at least eight
                                                // characters, so "1234" becomes "1234    "; longer
                                                // IDs are kept whole.
                                                pWordApp.Selection.InsertAfter(mInv.mInvoiceID.ToString().PadRight(8, ' '));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                // When a voucher is present, it follows the
                                                // description in brackets, as in "Room (V12)".
                                                pWordApp.Selection.InsertAfter(mInv.mDescription + (string.IsNullOrEmpty(mInv.mVoucher) ? "" : " (" + mInv.mVoucher + ")"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                // Amounts use "0.00", so 1234.5 prints as 1234.50,
                                                // with no thousands separator and a leading minus
                                                // when negative.
                                                pWordApp.Selection.InsertAfter(total.ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(cBalance.ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());

                                                // When the allocation list is null, no allocation
                                                // rows follow the invoice row.
                                                if (pDebtor.PaymentAllocations != null)
                                                {
                                                    // This second pass writes one row per matching
                                                    // allocation, in list order, straight under its
                                                    // invoice row.
                                                    foreach (DebtorTrans pa in pDebtor.PaymentAllocations)
                                                    {
                                                        if (pa.mInvoiceID == mInv.mInvoiceID)
                                                        {
                                                            // Each allocation changes the running balance by its
                                                            // own signed amount, straight after the invoice row.
                                                            // For account debtors the invoice line above was
                                                            // already netted by the same allocations, so their
                                                            // balance stays as it is.
                                                            if (!(pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0))
                                                            {
                                                                cBalance += pa.mAmount;
                                                            }
                                                            pWordApp.Selection.InsertAfter(pa.mDate != SqlDateTime.MinValue.Value ? pa.mDate.ToString("dd MMMM yy") : "");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            // Eight spaces fill the invoice column, so the
                                                            // allocation's description lines up with the invoice
                                                            // description above it.
                                                            pWordApp.Selection.InsertAfter("".PadRight(8, ' '));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(pa.mDescription);
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            // The allocation prints with its own stored sign,
                                                            // unlike the breakdown section further down, which
                                                            // negates it.
                                                            pWordApp.Selection.InsertAfter(pa.mAmount.ToString("0.00"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(cBalance.ToString("0.00"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        }
                                                    }
                                                }
                                                // pBalance adds the invoice's own balance field, not
                                                // the printed total, so the figure passed to
                                                // addHyperlinks can differ from the last running
                                                // balance shown.
                                                pBalance += mInv.balance;
                                           
                                            }
                                        }
                                    }
                                }
                            }

                            // mDisplayDetails makes each section heading print once, just before
                            // that section's first row, and is reset between sections. A section
                            // with no rows gets no heading.
                            bool mDisplayDetails = false;
                            // When both the payment and expense lists are null, neither
                            // unallocated section is written.
                            if (pDebtor.DebtorPayments != null || pDebtor.DebtorExpenses != null)
                            {
                                if (pDebtor.DebtorPayments != null)
                                {
                                    foreach (DebtorTrans payment in pDebtor.DebtorPayments)
                                    {
                                        // allocated is reused as a scratch total for each payment.
                                        // It holds the sum of all allocations made from this
                                        // payment across every invoice.
                                        allocated = 0;
                                        if (pDebtor.PaymentAllocations != null)
                                        {
                                            // Every allocation is scanned once per payment, so the
                                            // work grows with the number of payments times the
                                            // number of allocations.
                                            for (int i = 0; i < pDebtor.PaymentAllocations.Count; i++)
                                            {
                                                // Allocations are matched to the payment by
                                                // transaction ID, so this sums everything the
                                                // payment was split across.
                                                if (pDebtor.PaymentAllocations[i].mTransactionID == payment.mTransactionID)
                                                {
                                                    allocated += pDebtor.PaymentAllocations[i].mAmount;
                                                }
                                            }
                                        }
                                        // A payment whose allocations add up exactly to its amount
                                        // is left off. Example: a payment of 1000.00 with
                                        // allocations totalling 600.00 gives a row of 400.00. A
                                        // payment with no allocations shows in full, and a zero
                                        // payment with none is left off.
                                        if (!(allocated == payment.mAmount))
                                        {
                                            // The allocation total is worked out before the date
                                            // test, but only payments dated inside the statement's
                                            // range are written.
                                            if (!mayNotShow(payment.mDate, pStartDate, pEndDate, false, pStatementType))
                                            {
                                                if (!(mDisplayDetails))
                                                {
                                                    mDisplayDetails = true;
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                    pWordApp.Selection.InsertAfter("Unallocated Payments");
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                }
                                                // The unallocated part carries on the running
                                                // balance from the last invoice row.
                                                cBalance += (payment.mAmount - allocated);
                                                pWordApp.Selection.InsertAfter(payment.mDate != SqlDateTime.MinValue.Value ? payment.mDate.ToString("dd MMMM yy") : "");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                // Unlike invoice rows, the empty invoice cell is
                                                // followed by two tabs, so these rows carry one more
                                                // tab before the description.
                                                pWordApp.Selection.InsertAfter("");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(payment.mDescription);
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter((payment.mAmount - allocated).ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(cBalance.ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                // Both totals gain the same unallocated remainder
                                                // that the row shows. pUnAllocated collects only
                                                // these payment and expense remainders.
                                                pBalance += payment.mAmount + (allocated * -1);
                                                pUnAllocated += payment.mAmount + (allocated * -1);
                                            }
                                        }
                                    }
                                }

                                // The flag is reset so the expense section prints its own heading
                                // before its first row.
                                mDisplayDetails = false;

                                if (pDebtor.DebtorExpenses != null)
                                {
                                    foreach (DebtorTrans expense in pDebtor.DebtorExpenses)
                                    {
                                        // The same steps as for payments apply: sum the
                                        // allocations made from this expense by transaction ID,
                                        // then show only what is left over.
                                        allocated = 0;
                                        if (pDebtor.PaymentAllocations != null)
                                        {
                                            for (int i = 0; i < pDebtor.PaymentAllocations.Count; i++)
                                            {
                                                if (pDebtor.PaymentAllocations[i].mTransactionID == expense.mTransactionID)
                                                {
                                                    allocated += pDebtor.PaymentAllocations[i].mAmount;
                                                }
                                            }
                                        }
                                        if (!(allocated == expense.mAmount))
                                        {
                                            // Expenses pass their credit-note-paid flag to
                                            // mayNotShow where payments pass false.
                                            if (!mayNotShow(expense.mDate, pStartDate, pEndDate, expense.mCreditNotePaid, pStatementType))
                                            {
                                                if (!(mDisplayDetails))
                                                {
                                                    mDisplayDetails = true;
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                    pWordApp.Selection.InsertAfter("Uninvoiced Expenses");
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                }
                                                // Expense remainders keep adding to the same running
                                                // balance after the payment rows.
                                                cBalance += (expense.mAmount - allocated);
                                                pWordApp.Selection.InsertAfter(expense.mDate != SqlDateTime.MinValue.Value ? expense.mDate.ToString("dd MMMM yy") : "");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter("");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(expense.mDescription);
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter((expense.mAmount - allocated).ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(cBalance.ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                pBalance += expense.mAmount + (allocated * -1);
                                                pUnAllocated += expense.mAmount + (allocated * -1);
                                            }
                                        }
                                    }
                                }
                            }

                            // The per-invoice allocation breakdown and the paid commissions are
                            // written for every statement type except Current.
                            if (pStatementType != SulWordStatementClass.StatementType.Current)
                            {
                                mDisplayDetails = false;
                                if (pDebtor.DebtorInvoices != null)
                                {
                                    // Invoices are walked in the ID order set above, with no ID,
                                    // date or balance filter on the invoice itself. Only the date
                                    // of each payment or expense is tested.
                                    foreach (DebtorInvoice inv in pDebtor.DebtorInvoices)
                                    {
                                        // mDisplayInvoice makes each invoice's header row print
                                        // once, above its first payment or expense row, and is
                                        // reset for each invoice.
                                        bool mDisplayInvoice = false;
                                        if (pDebtor.DebtorPayments != null)
                                        {
                                            foreach (DebtorTrans payment in pDebtor.DebtorPayments)
                                            {
                                                // Here allocated is the sum allocated from this one
                                                // payment to this one invoice. A payment with
                                                // nothing on this invoice adds no row.
                                                allocated = 0;
                                                if (pDebtor.PaymentAllocations != null)
                                                {
                                                    for (int i = 0; i < pDebtor.PaymentAllocations.Count; i++)
                                                    {
                                                        // An allocation counts here only when it comes from
                                                        // this payment and is against this invoice.
                                                        if (pDebtor.PaymentAllocations[i].mTransactionID == payment.mTransactionID)
                                                        {
                                                            if (inv.mInvoiceID == pDebtor.PaymentAllocations[i].mInvoiceID)
                                                            {
                                                                allocated += pDebtor.PaymentAllocations[i].mAmount;
                                                            }
                                                        }
                                                    }
                                                }
                                                // Allocations that net exactly to zero on this
                                                // invoice are treated the same as having none.
                                                if (!(allocated == 0))
                                                {
                                                    // Only payments dated inside the range are written;
                                                    // the invoice's own date is not tested in this
                                                    // section.
                                                    if (!mayNotShow(payment.mDate, pStartDate, pEndDate, false, pStatementType))
                                                    {
                                                        if (!(mDisplayDetails))
                                                        {
                                                            mDisplayDetails = true;
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                            pWordApp.Selection.InsertAfter("Invoices with allocated Payments or Expenses");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        }
                                                        // Each invoice ID goes into mInvList once, however
                                                        // many payments or expenses touch it.
                                                        if (!mInvList.Contains(inv.mInvoiceID))
                                                        {
                                                            mInvList.Add(inv.mInvoiceID);
                                                        }
                                                        if (!(mDisplayInvoice))
                                                        {
                                                            mDisplayInvoice = true;
                                                            // The header row uses the same date, padded ID and
                                                            // voucher layout as the invoice rows at the top of
                                                            // Details.
                                                            pWordApp.Selection.InsertAfter(inv.mDate != SqlDateTime.MinValue.Value ? inv.mDate.ToString("dd MMMM yy") : "");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(inv.mInvoiceID.ToString().PadRight(8, ' '));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(inv.mDescription + (string.IsNullOrEmpty(inv.mVoucher) ? "" : " (" + inv.mVoucher + ")"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            // The invoice row here shows the full invoice total,
                                                            // not a netted figure, and leaves the balance cell
                                                            // empty. cBalance is not changed anywhere in this
                                                            // section.
                                                            pWordApp.Selection.InsertAfter(inv.mTotal.ToString("0.00"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter("");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        }
                                                        // The payment row shows the payment's full amount,
                                                        // not just the part allocated to this invoice.
                                                        pWordApp.Selection.InsertAfter(payment.mDate != SqlDateTime.MinValue.Value ? payment.mDate.ToString("dd MMMM yy") : "");
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter("");
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(payment.mDescription);
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(payment.mAmount.ToString("0.00"));
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter("");
                                                         
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        if (pDebtor.PaymentAllocations != null)
                                                        {
                                                            // Each allocation from this payment to this invoice
                                                            // gets its own row, so a payment split into two
                                                            // allocations on one invoice prints two rows.
                                                            foreach (DebtorTrans pa in pDebtor.PaymentAllocations)
                                                            {
                                                                if (pa.mTransactionID == payment.mTransactionID)
                                                                {
                                                                    if (inv.mInvoiceID == pa.mInvoiceID)
                                                                    {
                                                                        pWordApp.Selection.InsertAfter("");
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter("");
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter("Allocated to Invoice " + pa.mInvoiceID.ToString());
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        // The allocation's sign is flipped here, so a stored
                                                                        // -200.00 prints as 200.00.
                                                                        pWordApp.Selection.InsertAfter((pa.mAmount * -1).ToString("0.00"));
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter("");
                                                                         pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Expenses are listed under the invoice after all its
                                        // payments, by the same steps. They share the same heading
                                        // flag, so the section heading still prints only once.
                                        if (pDebtor.DebtorExpenses != null)
                                        {
                                            foreach (DebtorTrans expense in pDebtor.DebtorExpenses)
                                            {
                                                allocated = 0;
                                                if (pDebtor.PaymentAllocations != null)
                                                {
                                                    for (int i = 0; i < pDebtor.PaymentAllocations.Count; i++)
                                                    {
                                                        if (pDebtor.PaymentAllocations[i].mTransactionID == expense.mTransactionID)
                                                        {
                                                            if (inv.mInvoiceID == pDebtor.PaymentAllocations[i].mInvoiceID)
                                                            {
                                                                allocated += pDebtor.PaymentAllocations[i].mAmount;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (!(allocated == 0))
                                                {
                                                    // As in the unallocated section, the expense's
                                                    // credit-note-paid flag goes to mayNotShow.
                                                    if (!mayNotShow(expense.mDate, pStartDate, pEndDate, expense.mCreditNotePaid, pStatementType))
                                                    {
                                                        if (!(mDisplayDetails))
                                                        {
                                                            mDisplayDetails = true;
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                            pWordApp.Selection.InsertAfter("Invoices with allocated Payments or Expenses");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        }
                                                        if (!mInvList.Contains(inv.mInvoiceID))
                                                        {
                                                            mInvList.Add(inv.mInvoiceID);
                                                        }
                                                        if (!(mDisplayInvoice))
                                                        {
                                                            mDisplayInvoice = true;
                                                            pWordApp.Selection.InsertAfter(inv.mDate != SqlDateTime.MinValue.Value ? inv.mDate.ToString("dd MMMM yy") : "");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(inv.mInvoiceID.ToString().PadRight(8, ' '));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(inv.mDescription + (string.IsNullOrEmpty(inv.mVoucher) ? "" : " (" + inv.mVoucher + ")"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter(inv.mTotal.ToString("0.00"));
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                            pWordApp.Selection.InsertAfter("");
                                                            pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        }
                                                        // The expense row shows its full amount and is
                                                        // followed by each of its allocations to this
                                                        // invoice.
                                                        pWordApp.Selection.InsertAfter(expense.mDate != SqlDateTime.MinValue.Value ? expense.mDate.ToString("dd MMMM yy") : "");
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter("");
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(expense.mDescription);
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter(expense.mAmount.ToString("0.00"));
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                        pWordApp.Selection.InsertAfter("");
                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                        if (pDebtor.PaymentAllocations != null)
                                                        {
                                                            foreach (DebtorTrans pa in pDebtor.PaymentAllocations)
                                                            {
                                                                if (pa.mTransactionID == expense.mTransactionID)
                                                                {
                                                                    if (inv.mInvoiceID == pa.mInvoiceID)
                                                                    {
                                                                        pWordApp.Selection.InsertAfter("");
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter("");
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        // Allocation rows name the invoice they were applied
                                                                        // to. This is always the invoice in the header
                                                                        // above, since only allocations with a matching
                                                                        // invoice ID get this far.
                                                                        pWordApp.Selection.InsertAfter("Allocated to Invoice " + pa.mInvoiceID.ToString());
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter((pa.mAmount * -1).ToString("0.00"));
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                                        pWordApp.Selection.InsertAfter("");
                                                                        
                                                                        pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The flag is reset so the commission section prints its own
                                // heading.
                                mDisplayDetails = false;

                                if (pDebtor.DebtorCommisionsPaid != null)
                                {
                                    foreach (DebtorCommTrans dct in pDebtor.DebtorCommisionsPaid)
                                    {
                                        // Only paid commission entries are listed. The range test
                                        // uses the paid date, while the row shows the entry's own
                                        // date.
                                        if (dct.mIsPaid)
                                        {
                                            if (!mayNotShow(dct.mDatePaid, pStartDate, pEndDate, false, pStatementType))
                                            {
                                                if (!(mDisplayDetails))
                                                {
                                                    mDisplayDetails = true;
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                    pWordApp.Selection.InsertAfter("Commission Transactions Paid");
                                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                                }
                                                // The row date is the commission's own date,
                                                // formatted like the others, with the invoice column
                                                // left empty.
                                                pWordApp.Selection.InsertAfter(dct.mDate != SqlDateTime.MinValue.Value ? dct.mDate.ToString("dd MMMM yy") : "");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter("");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter(dct.mDescription);
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                // Commission rows leave the balance cell empty and
                                                // change neither cBalance nor pBalance.
                                                pWordApp.Selection.InsertAfter(dct.mAmount.ToString("0.00"));
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                                pWordApp.Selection.InsertAfter("");
                                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // addHyperlinks receives the reservation, the accumulated pBalance, and the account
            // and contact IDs. It runs once after all bookmarks, even when no Details bookmark was
            // found.
            addHyperlinks(pWordApp, pRes, pBalance, pAccountID, pContactID);
            // The caller gets back the same Word application instance that was passed in, with the
            // active document now filled.
            return pWordApp;
        }
    }
}
