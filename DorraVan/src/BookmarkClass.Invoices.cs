/*
 * Fills the bookmarks of the Word application's active document with invoice content. Each
 * bookmark whose name matches a case is selected, and then either a fixed column header or one
 * entry per transaction or reservation is written there. Most cases build tab-separated lines with
 * chained Selection.InsertAfter calls and end each data line with a carriage return. The
 * "Transactions" case instead writes into table cells, stepping with MoveRight and adding rows.
 * Header cases and row cases come in pairs for each template layout (plain, v2 to v5, payment and
 * group variants), and the tab counts within a pair must agree so the columns line up.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Word = Microsoft.Office.Interop.Word;
using SdlBase;

namespace DorraVan
{
    public partial class BookmarkClass
    {
        /// <summary>
        /// Runs one pass over ActiveDocument.Bookmarks and dispatches on each bookmark's name.
        /// pTrans feeds every transaction case, and pReses is read only by GR_List. When a list is
        /// null or empty, its row cases write nothing, but header cases still write their text.
        /// Each case starts by selecting its bookmark. Because InsertAfter expands the selection to
        /// take in the text it adds, each following InsertAfter appends after the previous one, so
        /// the calls build a line from left to right.
        /// </summary>
        public Microsoft.Office.Interop.Word.Application LoadWordInvoiceBookMarks(Microsoft.Office.Interop.Word.Application pWordApp, List<SdlBase.SemperWCF.SdhTransaction.sTransDispInfo> pTrans, List<SdlBase.SemperWCF.SdhReservation> pReses)
        {
            // These three are handed to Selection.MoveRight by position, as its (Unit, Count,
            // Extend): the unit (wdCell), the count (1) and the movement type (wdMove). Each call
            // therefore moves one cell to the right without extending the selection. Reordering
            // these arguments changes which value Word reads as which.
            object count, unit, extend;
            count = 1;
            unit = Word.WdUnits.wdCell;
            extend = Word.WdMovementType.wdMove;

            // Holds the "reservation ID - guest name" text for one v2, v3 or v5 row. It is
            // reassigned for every matching transaction before it is used, so no value carries
            // over from one row to the next.
            string strGuestName = String.Empty;

            // A bookmark is handled by at most one case, found by exact name. Bookmarks whose
            // names match no case are passed over, and their contents are left as they are.
            foreach (Word.Bookmark _bookMark in pWordApp.ActiveDocument.Bookmarks)
            {
                switch (_bookMark.Name)
                {
                    // Header for the TR_001 and TR_002 rows: Date, an empty column, Description,
                    // the default tax name, then Amount. The doubled tab after Date matches the
                    // doubled tab the rows put after their date, so Description lines up.
                    case "TR_Hd":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        // Convert.ToChar(9) is the tab character. Every column in these text
                        // layouts is separated by exactly one tab, so two tabs in a row leave one
                        // empty column between the values.
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        // The tax column title is read from SdlCache rather than written as fixed
                        // text, so it shows whatever default tax name the cache returns when the
                        // document is built.
                        pWordApp.Selection.InsertAfter(SdlCache.GetDefaultTaxName());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Writes one line for each product or levy transaction, and one for each
                    // transaction whose product, levy, expense-type and payment-type IDs are all
                    // zero or less. Transactions that carry only a payment or expense type are
                    // left to the TRPay cases. Example: product 5 with levy 0 takes the first
                    // branch; all four IDs at 0 takes the second; payment type 2 with product 0
                    // matches neither and is skipped.
                    case "TR_001":
                        _bookMark.Select();
                        // With a null pTrans the bookmark is selected but nothing is written after
                        // it. An empty list has the same result.
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mProductID > 0 || trans.mLevyID > 0)
                                {
                                    // Row layout: date, two tabs, description, tab, tax, tab,
                                    // amount, then Convert.ToChar(13). That is the carriage
                                    // return, which ends the line as a Word paragraph. The "0.00"
                                    // format always shows two decimals, so a tax of 12.5 is
                                    // written as "12.50", using the current culture's decimal
                                    // separator.
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                                else if (trans.mProductID <= 0 && trans.mLevyID <= 0 && trans.mExpenseTypeID <= 0 && trans.mPaymentTypeID <= 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // The payment header has the same text as TR_Hd, so TRPay_001 rows fill the
                    // same five columns, including the tax column.
                    case "TRPay_Hd":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(SdlCache.GetDefaultTaxName());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Lists only transactions whose payment-type or expense-type ID is above zero,
                    // the ones TR_001 leaves out. A transaction that also has a product or levy ID
                    // above zero is written both here and under TR_001 when the document has both
                    // bookmarks.
                    case "TRPay_001":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mPaymentTypeID > 0 || trans.mExpenseTypeID > 0)
                                {
                                    // Same line shape as the TR_001 rows: date, empty column,
                                    // description, tax, amount, each with two fixed decimals.
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Lists every transaction whose product ID SdlCache.IsAccommodation does not
                    // report as accommodation. The test ignores levy, payment and expense IDs, so
                    // whether those transactions appear depends only on what IsAccommodation
                    // returns for their product ID.
                    case "TR_002":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (!SdlCache.IsAccommodation(trans.mProductID))
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // One header serves three layouts. All three share the Date, Description,
                    // Folio and Quantity columns, separated by single tabs, unlike TR_Hd with its
                    // doubled tab after Date.
                    case "TR_Hdv2":
                    case "TR_Hdv3":
                    case "TR_Hdv5":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Folio");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Quantity");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        // Only the v5 layout has a tax column. The TR_001v5 rows add the matching
                        // tax field in their case below, so the header and rows must be changed together.
                        if (_bookMark.Name == "TR_Hdv5")
                        {
                            pWordApp.Selection.InsertAfter(SdlCache.GetDefaultTaxName());
                            pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        }
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Rows for the v2, v3 and v5 layouts use the same filter as TR_001. The
                    // product and levy branch adds a Folio column, holding reservation and guest,
                    // and a Quantity column. The v5 layout also adds tax before the amount.
                    case "TR_001v2":
                    case "TR_001v3":
                    case "TR_001v5":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mProductID > 0 || trans.mLevyID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // The description is cut to at most its first 43 characters. A
                                    // 50-character description keeps characters 0 to 42, and a
                                    // 20-character one is written whole, because the length test
                                    // picks the shorter of 43 and the actual length.
                                    pWordApp.Selection.InsertAfter(trans.mDescription.Substring(0, trans.mDescription.Length > 43 ? 43 : trans.mDescription.Length));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // The Folio column shows the original reservation when one is
                                    // set (ID above zero), and otherwise the transaction's own
                                    // reservation. Example: original 0 and reservation 812 give
                                    // "812 - " followed by the guest name looked up for 812. The
                                    // lookup is a SdlDB.DBServer call made once for every such
                                    // row.
                                    if (trans.mOriginalReservationID > 0)
                                    { strGuestName = trans.mOriginalReservationID + " - " + SdlDB.DBServer.GetGuestName(trans.mOriginalReservationID); }
                                    else
                                    { strGuestName = trans.mReservationID + " - " + SdlDB.DBServer.GetGuestName(trans.mReservationID); }
                                    // The 30-character cut counts the reservation ID and " - " as
                                    // well as the name. For ID 812, those take 6 characters, so at
                                    // most 24 characters of the guest name remain.
                                    pWordApp.Selection.InsertAfter(strGuestName.Substring(0, strGuestName.Length > 30 ? 30 : strGuestName.Length));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // Quantity is written with the default ToString, so no fixed
                                    // number of decimals is forced on it.
                                    pWordApp.Selection.InsertAfter(trans.mQuantity.ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    if (_bookMark.Name == "TR_001v5")
                                    {
                                        pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00"));
                                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    }
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                                else if (trans.mProductID <= 0 && trans.mLevyID <= 0 && trans.mExpenseTypeID <= 0 && trans.mPaymentTypeID <= 0)
                                {
                                    // Rows with no product, levy, expense or payment ID have no
                                    // reservation to show. The description is written without the
                                    // 43-character cut. The three tabs leave Folio and Quantity
                                    // empty, so tax (on v5) or the amount still lands in its own
                                    // column.
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // On v5, tax and its tab are joined into one string. Adding a
                                    // char to a string appends the character, so a tax of 1.5
                                    // becomes "1.50" followed by a tab.
                                    if (_bookMark.Name == "TR_001v5") { pWordApp.Selection.InsertAfter(trans.mTax.ToString("0.00") + Convert.ToChar(9)); }
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // The v2 payment header leaves two untitled columns between Description and
                    // Amount, where TR_Hdv2 has Folio and Quantity. This keeps Amount at the same
                    // column position. There is no tax column in this layout.
                    case "TRPay_Hdv2":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Payment and expense rows for v2 match the header spacing: date, description,
                    // three tabs, amount. Tax is not written in this layout.
                    case "TRPay_001v2":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mPaymentTypeID > 0 || trans.mExpenseTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Non-accommodation rows for v2 use the same date, description, three tabs,
                    // amount shape, which fits the five columns of TR_Hdv2.
                    case "TR_002v2":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (!SdlCache.IsAccommodation(trans.mProductID))
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // The v3 payment header has only one untitled column between Description and
                    // Amount, one fewer than TRPay_Hdv2.
                    case "TRPay_Hdv3":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    case "TRPay_001v3":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                // Payments and expenses are tested in two branches that write the
                                // same row. Each matching transaction is therefore written once,
                                // in list order, with payments and expenses interleaved rather
                                // than grouped.
                                if (trans.mPaymentTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // Two tabs after the description match TRPay_Hdv3: one blank
                                    // column, then Amount.
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                                else if (trans.mExpenseTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Unlike TRPay_001v3, these rows put three tabs after the description. That is
                    // the spacing of the five-column TR_Hdv3 header, where Amount follows Folio
                    // and Quantity.
                    case "TR_002v3":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (!SdlCache.IsAccommodation(trans.mProductID))
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString("0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // The header text is the same as TR_Hd. What makes v4 different is its rows,
                    // which put the venue currency symbol in front of tax and amount.
                    case "TR_Hdv4":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(SdlCache.GetDefaultTaxName());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    case "TR_001v4":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mProductID > 0 || trans.mLevyID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // The currency symbol is joined onto the custom format string,
                                    // so its characters are written as literal text before the
                                    // number: with symbol "$", a tax of 4.5 reads "$4.50". Because
                                    // the symbol becomes part of the format, any characters in it
                                    // that custom numeric formats treat as codes, such as '.',
                                    // '0', '#' or '%', are read as format codes rather than
                                    // copied.
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                                else if (trans.mProductID <= 0 && trans.mLevyID <= 0 && trans.mExpenseTypeID <= 0 && trans.mPaymentTypeID <= 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Same header text as TR_Hdv4, so v4 payment rows share its five columns,
                    // including the tax column.
                    case "TRPay_Hdv4":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter(SdlCache.GetDefaultTaxName());
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Amount");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Payment and expense rows for v4 use the same spacing as TR_001v4, with the
                    // currency symbol on both tax and amount.
                    case "TRPay_001v4":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mPaymentTypeID > 0 || trans.mExpenseTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Header for the reservation list: five titled columns, each followed by a
                    // tab, matching GR_List rows, which also end every field with a tab.
                    case "GR_Hd":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Product");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Product Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Guest Name");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Adults");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Children");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Writes one line for every reservation in pReses, with no filtering. Product
                    // name and description are looked up by ProductID in SdlCache. The contact's
                    // title and surname are fetched by ContactID through SdlDB.DBServer, once per
                    // row.
                    case "GR_List":
                        _bookMark.Select();
                        if (pReses != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhReservation res in pReses)
                            {
                                pWordApp.Selection.InsertAfter(SdlCache.GetProductName(res.ProductID));
                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                pWordApp.Selection.InsertAfter(SdlCache.GetProductDescription(res.ProductID));
                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                pWordApp.Selection.InsertAfter(SdlDB.DBServer.GetContactTitleSurname(res.ContactID));
                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                pWordApp.Selection.InsertAfter(res.Adults.ToString());
                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                // Children is the sum of the three child counts. Child1 2, Child2
                                // 1 and Child3 0 give "3".
                                pWordApp.Selection.InsertAfter((res.Child1 + res.Child2 + res.Child3).ToString());
                                pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                // Each row ends with a tab and then a carriage return, matching
                                // the trailing tab that GR_Hd leaves after its last title.
                                pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                            }
                        }
                        break;
                    // Six-column header for the grouped transaction list: Date, Description,
                    // Receipt, Quantity, a per-night price, and Total.
                    case "GRP_TransHd":
                        _bookMark.Select();
                        pWordApp.Selection.InsertAfter("Date");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Description");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Receipt");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Quantity");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Price P/N");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        pWordApp.Selection.InsertAfter("Total");
                        pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                        break;
                    // Four passes over pTrans group the rows by kind: products first, then levies,
                    // then expenses, then payments, each group in list order. Every pass has its
                    // own test, so a transaction with more than one of these IDs above zero is
                    // written once for each pass it matches.
                    case "GRP_Trans":
                        _bookMark.Select();
                        if (pTrans != null)
                        {
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                if (trans.mProductID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mReceipt);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mQuantity.ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    // The per-night price is filled only for accommodation
                                    // products, as amount divided by quantity. Example: amount 300
                                    // and quantity 3 give 100, written as "$100.00" with symbol
                                    // "$". Other products insert an empty string, which adds
                                    // nothing, so the cell stays blank while the next tab keeps
                                    // Total in place.
                                    if (SdlCache.IsAccommodation(trans.mProductID))
                                    {
                                        pWordApp.Selection.InsertAfter((trans.mAmount / trans.mQuantity).ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    }
                                    else
                                    {
                                        pWordApp.Selection.InsertAfter("");
                                    }
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                // Levy rows use the same columns as product rows, but the price
                                // cell is always left empty.
                                if (trans.mLevyID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mReceipt);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mQuantity.ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter("");
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                // Expense rows come third, again with an empty price cell.
                                if (trans.mExpenseTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mReceipt);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mQuantity.ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter("");
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                            foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                            {
                                // Payment rows come last. Unlike in the Transactions case, they
                                // show the effective date rather than the bank date.
                                if (trans.mPaymentTypeID > 0)
                                {
                                    pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mDescription);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mReceipt);
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mQuantity.ToString());
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter("");
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(9).ToString());
                                    pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "0.00"));
                                    pWordApp.Selection.InsertAfter(Convert.ToChar(13).ToString());
                                }
                            }
                        }
                        break;
                    // Writes into table cells rather than tab-separated text. Each value goes into
                    // the currently selected cell, and MoveRight steps one cell to the right.
                    // Every row therefore takes six cells: date, description, quantity, unit
                    // price, tax and amount.
                    case "Transactions":
                        {
                            decimal Pays, Levys, Tax, Total, Net, TaxTotal;
                            Pays = Levys = Tax = Total = Net = TaxTotal = 0;
                            // count is passed by reference to every MoveRight and InsertRowsBelow
                            // call below, so it is set back to 1 here. With 1, each call moves one
                            // cell or adds one row.
                            count = 1;
                            // Becomes true once any row has been written. The payment and expense
                            // pass reads it to decide whether to add a new row before writing, or
                            // to write into the row where the bookmark sits.
                            bool bAddRow = false;
                            _bookMark.Select();
                            if (pTrans != null)
                            {
                                // The first pass over the list writes the product and levy rows,
                                // in list order.
                                foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                                {
                                    if (trans.mPaymentTypeID > 0 || trans.mExpenseTypeID > 0)
                                    {
                                        Tax += trans.mTax;
                                        Total += trans.mAmount;
                                        if (trans.mPaymentTypeID > 0)
                                            Pays += trans.mAmount;
                                    }
                                    else if (trans.mProductID > 0)
                                    {
                                        Levys += trans.mLevies;
                                        Tax += trans.mTax;
                                        Total += trans.mAmount;
                                        Net += (trans.mAmount - trans.mTax);
                                        TaxTotal += trans.mTax;
                                    }
                                    if (trans.mProductID > 0 || trans.mLevyID > 0)
                                    {
                                        pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mDescription);
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        // An empty format string means the general format, so a
                                        // quantity of 3 is written as "3".
                                        pWordApp.Selection.InsertAfter(trans.mQuantity.ToString(""));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        // The "##,###0.00" pattern turns on thousands grouping and
                                        // keeps two decimals. With symbol "$" in a culture that
                                        // groups with commas, 1234.5 becomes "$1,234.50".
                                        pWordApp.Selection.InsertAfter(trans.mUnitPrice.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        // After each product or levy row, one row is added below
                                        // and the selection moves one cell right before the next
                                        // transaction is written.
                                        pWordApp.Selection.InsertRowsBelow(ref count);
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        bAddRow = true;
                                    }
                                }
                                // The second pass writes payment and expense rows after all
                                // product and levy rows. When bAddRow is already true, each of
                                // them, including the first, adds a row and moves right before
                                // writing. If no product or levy row was written, the first
                                // payment or expense fills the bookmark's own row.
                                foreach (SdlBase.SemperWCF.SdhTransaction.sTransDispInfo trans in pTrans)
                                {
                                    if (trans.mPaymentTypeID > 0 || trans.mExpenseTypeID > 0)
                                    {
                                        if (bAddRow)
                                        {
                                            pWordApp.Selection.InsertRowsBelow(ref count);
                                            pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        }
                                        if (trans.mPaymentTypeID > 0)
                                        {
                                            // Payments show their bank date, while expenses show
                                            // the effective date, as the product rows do.
                                            pWordApp.Selection.InsertAfter(trans.mBankDateShort);
                                        }
                                        else
                                        {
                                            pWordApp.Selection.InsertAfter(trans.mDateEffectiveShort);
                                        }
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mDescription);
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mQuantity.ToString(""));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mUnitPrice.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mTax.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        pWordApp.Selection.MoveRight(ref unit, ref count, ref extend);
                                        pWordApp.Selection.InsertAfter(trans.mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "##,###0.00"));
                                        // Unlike the first pass, no row is added after this one.
                                        // The next payment or expense adds its own row before it
                                        // is written, so the table ends on the last filled row.
                                        bAddRow = true;
                                    }
                                }
                            }
                            break;
                        }
                }
            }

            // Returns the same application object it was given. The document has been edited in
            // place through its Selection.
            return pWordApp;
        }
    }
}
