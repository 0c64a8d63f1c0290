/*
 * Builds Excel reports with ClosedXML and reads spreadsheets into the database. A report object
 * creates a workbook and its first sheet when constructed. It is filled through setters that all
 * act on one current sheet, mWorkSheet, and ends with showExcel or SaveExcel, which protect the
 * sheets when the venue asks for it, return to sheet 1 and save. The import methods load a file
 * into the same two fields, turn a fixed-width range into a DataTable of strings through import,
 * and walk its rows, saving records through SdlDB.DBServer and refreshing lists in SdlCache. Row
 * and column numbers are 1-based throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using SdlBase;
using SdlBase.SemperWCF;
using ClosedXML.Excel;
using SdlBase.SemperWCF.Structs;

namespace DorraVan
{
    /// <summary>
    /// Each instance holds one workbook and one current sheet. Most setters that take row or column
    /// numbers check that they are above 0 and otherwise do nothing. The colour, alignment, format,
    /// insert and delete helpers pass any number straight to ClosedXML. The constructor and the
    /// save methods set the workbook and sheet to null when they fail, so any later call that
    /// touches them throws a NullReferenceException.
    /// </summary>
    public class ClosedXML
    {
        /// <summary>
        /// Chooses which edge setBorders and setBordersThin draw. All sets the four edges together.
        /// Each other value sets only that edge and leaves the others as they were.
        /// </summary>
        public enum BorderSide
        {
            Top, Bottom, Right, Left, All
        }
        /// <summary>
        /// The highest column and row written so far. Only setCellValue moves both, and setRow
        /// moves the row. Formulas, inserts, deletes and styling leave them alone, so they can
        /// differ from what getLastRowUsed finds on the sheet. Both start at 0 and never shrink.
        /// </summary>
        private int mLastCol, mLastRow;
        /// <summary>
        /// The full path of the file the report is saved to, made once in the constructor.
        /// showExcel changes it to the .xls name when it had to rename the file to open it, and any
        /// later save on the object then goes to that name.
        /// </summary>
        private string mFileName;
        /// <summary>
        /// Null after a failed construction or a failed save. Each import method replaces it with
        /// the workbook read from its file, so calling an import on an object that is building a
        /// report drops that report.
        /// </summary>
        protected XLWorkbook mWorkBook;
        /// <summary>
        /// The sheet that every cell, row, column, border and page-setup method acts on. addSheet
        /// points it at the new sheet, setActiveSheet at a sheet by position, and the imports at
        /// sheet 1 of the file they read.
        /// </summary>
        protected IXLWorksheet mWorkSheet;

        /// <summary>
        /// Read-only. It changes only through setCellValue.
        /// </summary>
        public int LastCol
        {
            get { return mLastCol; }
        }
        /// <summary>
        /// Read-only. It changes through setCellValue and setRow.
        /// </summary>
        public int LastRow
        {
            get { return mLastRow; }
        }
        /// <summary>
        /// used by stay controller
        /// </summary>
        public List<SdhProduct> AddedProducts { get; set; }
        /// <summary>
        /// Both lists are null until the first ImportProducts call on the object, so a caller
        /// reading them must allow for that. After an import, ExistingProducts holds the rows
        /// passed over because a product with that name was already cached.
        /// </summary>
        public List<SdhProduct> ExistingProducts { get; set; }

        /// <summary>
        /// pReportName is used as the name of the first sheet and as part of the name of the file the workbook is saved to.
        /// </summary>
        /// <param name="pReportName"></param>
        public ClosedXML(string pReportName)
        {
            // Only '/' is replaced, because it would be read as a folder separator in the file
            // path. The sheet name is cleaned separately by doReplace.
            if (pReportName.Contains("/"))
            {
                // For example, "Sales/Tax" becomes "Sales-Tax" in the file name and, through
                // addSheet, in the first sheet's name.
                pReportName = pReportName.Replace('/', '-');
            }

            // Failures inside this block are logged and not thrown, so the caller still gets an
            // object back even when it cannot be used.
            try
            {
                // The name is built from the time down to the second, with no zero padding. Two
                // reports with the same name in the same second get the same file, and the delete
                // below removes the earlier one.
                mFileName = SdlDB.DefaultReportsPath + @"Custom\Temp\" + pReportName + "_";
                // The parts are joined with '_' in day, month, year, hour, minute and second
                // order. Seconds, minutes and hours are not padded, so a report built at 9:05:07
                // ends in "_9_5_7" before the extension.
                mFileName += DateTime.Now.Day.ToString() + "_";
                mFileName += DateTime.Now.Month.ToString() + "_";
                mFileName += DateTime.Now.Year.ToString() + "_";
                mFileName += DateTime.Now.Hour.ToString() + "_";
                mFileName += DateTime.Now.Minute.ToString() + "_";
                mFileName += DateTime.Now.Second.ToString();
                // The open fallbacks search for this exact ".xlsx" text when they rename the file
                // to .xls, so the extension must stay as written.
                mFileName = mFileName + ".xlsx";

                if (System.IO.File.Exists(mFileName)) { System.IO.File.Delete(mFileName); }

                // A new, empty workbook. No sheet exists until addSheet runs below, so no setter
                // can be used before that.
                mWorkBook = new XLWorkbook();
                // Size 8 is the default font size for the whole workbook. The cell, row and column
                // font-size setters override it where they are called.
                mWorkBook.Style.Font.FontSize = 8;
                // addSheet cleans the name with doReplace and makes the new sheet current, so
                // after construction every setter acts on this first sheet.
                addSheet(pReportName);
            }
            catch (Exception ex)
            {
                // When construction fails, the workbook and sheet are left null. Every later call
                // on this object then throws.
                mWorkBook = null;
                mWorkSheet = null;
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }
        }
        /// <summary>
        /// Writes bytes that already form a workbook to the same Temp folder, with the same naming
        /// pattern as the constructor, and then opens the file. It is static, uses no instance
        /// state and applies no sheet protection. It returns the path written, the .xls path after
        /// the rename fallback, or an empty string when pFileBytes is null.
        /// </summary>
        public static string SaveAndOpenReportFromBytes(byte[] pFileBytes, string pReportName)
        {
            if (pReportName.Contains("/"))
            {
                pReportName = pReportName.Replace('/', '-');
            }

            // Stays empty when pFileBytes is null, and is then what the method returns. The outer
            // catch also uses it to choose between its two messages.
            string lFileName = "";

            try
            {
                // Null bytes write nothing and show nothing. The caller only sees the empty
                // result.
                if (pFileBytes != null)
                {
                    lFileName = SdlDB.DefaultReportsPath + @"Custom\Temp\" + pReportName + "_";
                    lFileName += DateTime.Now.Day.ToString() + "_";
                    lFileName += DateTime.Now.Month.ToString() + "_";
                    lFileName += DateTime.Now.Year.ToString() + "_";
                    lFileName += DateTime.Now.Hour.ToString() + "_";
                    lFileName += DateTime.Now.Minute.ToString() + "_";
                    lFileName += DateTime.Now.Second.ToString();
                    lFileName = lFileName + ".xlsx";

                    // A file with the same name, from a report made in the same second, is removed
                    // first.
                    if (System.IO.File.Exists(lFileName)) { System.IO.File.Delete(lFileName); }

                    //WriteByteArrayToFile
                    using (System.IO.FileStream fsDest = new System.IO.FileStream(lFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        // The FileStream above uses FileMode.Create, which makes a new file or
                        // empties an existing one. These using blocks close the file before the
                        // open step below starts another program on it.
                        using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fsDest))
                        {
                            // BinaryWriter.Write(byte[]) writes the bytes as they are, with no
                            // length prefix, so the file holds exactly pFileBytes.
                            writer.Write(pFileBytes);
                        }
                    }

                    // A separate try keeps open failures apart from save failures. Any open
                    // exception other than the one checked below is dropped here with no log and
                    // no message, and the written path is still returned.
                    try
                    {
                        if (System.IO.File.Exists(lFileName))
                        {
                            // Starting a process with a file path opens the file with the program
                            // registered for its extension.
                            System.Diagnostics.Process.Start(lFileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        // When no program is associated with .xlsx, the file is renamed to .xls
                        // and opened again. The returned path is then the .xls name.
                        if (ex.ToString().Contains("%1 is not a valid Win32 application"))
                        {
                            // File.Move throws if a file with the .xls name already exists. The
                            // outer catch then reports a problem opening the .xlsx path, because
                            // that file still exists.
                            System.IO.File.Move(lFileName, lFileName.Replace(".xlsx", ".xls"));
                            // The returned path follows the rename, so the caller gets the name of
                            // the file that was actually opened.
                            lFileName = lFileName.Replace(".xlsx", ".xls");
                            if (System.IO.File.Exists(lFileName))
                            {
                                System.Diagnostics.Process.Start(lFileName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message depends on whether the file exists. If it does, saving succeeded and
                // opening failed.
                string lMessage = "There was a problem while " + (System.IO.File.Exists(lFileName) ? "Opening the file at: " + lFileName : "Saving the file.");
                // The log gets the full exception after two tabs. The user sees only the short
                // message in the box below.
                SdlDB.WriteLog(lMessage + "\t\t" + ex, SdlDB.LogType.Error);
                System.Windows.Forms.MessageBox.Show(lMessage, "Semper Reports", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

            return lFileName;
        }

        /// <summary>
        /// Protects, saves and opens the report. Nothing is returned, so a caller learns of a
        /// failure only through the message box shown to the user. On success mWorkBook stays set,
        /// and the report can still be changed and shown again to the same path.
        /// </summary>
        public void showExcel()
        {
            try
            {
                // When the venue protects reports, each sheet not already protected is locked with
                // the super password before saving. Sheets the caller protected keep their own
                // password.
                if (SdlDB.DBServer.GetActiveVenue().ProtectReports)
                {
                    // Every sheet of the workbook is checked, not only the current one.
                    foreach (IXLWorksheet lWorkSheet in mWorkBook.Worksheets)
                    {
                        if (!lWorkSheet.Protection.IsProtected)
                        {
                            lWorkSheet.Protect(SdlDB.getSuperPassword());
                        }
                    }
                }
                // This resets the working sheet to the first one. Calls made after saving act on
                // sheet 1.
                setActiveSheet(1);
                {
                    // The save comes after the protection loop, so the file on disk holds the
                    // protected sheets.
                    mWorkBook.SaveAs(mFileName);
                }

                try
                {
                    // The file is opened only if the save left it on disk.
                    if (System.IO.File.Exists(mFileName))
                    {
                        System.Diagnostics.Process.Start(this.mFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Only this one message leads to the rename. Any other open error is dropped
                    // here without a log or a message.
                    if (ex.ToString().Contains("%1 is not a valid Win32 application"))
                    {
                        // This is the same .xls fallback as in SaveAndOpenReportFromBytes.
                        // mFileName keeps the new name for any later save on this object.
                        System.IO.File.Move(mFileName, mFileName.Replace(".xlsx", ".xls"));
                        mFileName = mFileName.Replace(".xlsx", ".xls");
                        if (System.IO.File.Exists(mFileName))
                        {
                            System.Diagnostics.Process.Start(this.mFileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failed save or open, the object can no longer be used.
                mWorkBook = null;
                mWorkSheet = null;
                string mMessage = "There was a problem while " + (System.IO.File.Exists(mFileName) ? "Opening the file at: " + mFileName : "Saving the file.");
                SdlBase.SdlDB.WriteLog(mMessage + "\t\t" + ex, SdlDB.LogType.Error);
                MessageBox.Show(mMessage, "Semper Reports", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// Does the same protection, reset to sheet 1 and save as showExcel, but without opening
        /// the file. The caller receives the path and handles the file itself.
        /// </summary>
        public string SaveExcel()
        {
            try
            {
                if (SdlDB.DBServer.GetActiveVenue().ProtectReports)
                {
                    foreach (IXLWorksheet lWorkSheet in mWorkBook.Worksheets)
                    {
                        if (!lWorkSheet.Protection.IsProtected)
                        {
                            lWorkSheet.Protect(SdlDB.getSuperPassword());
                        }
                    }
                }
                // From here on, setters act on sheet 1, even if another sheet was current before
                // the save.
                setActiveSheet(1);
                {
                    mWorkBook.SaveAs(mFileName);
                }

                // The path is returned only if the file is on disk. On any failure the result is
                // an empty string.
                if (System.IO.File.Exists(mFileName))
                {
                    return mFileName;
                }
            }
            catch (Exception ex)
            {
                mWorkBook = null;
                mWorkSheet = null;
                string mMessage = "There was a problem while " + (System.IO.File.Exists(mFileName) ? "Opening the file at: " + mFileName : "Saving the file.");
                SdlBase.SdlDB.WriteLog(mMessage + "\t\t" + ex, SdlDB.LogType.Error);
                MessageBox.Show(mMessage, "Semper Reports", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return string.Empty;
        }
        /// <summary>
        /// Every row in the range is copied, including headers, with each value as a string. The
        /// columns are named "1", "2" and so on, and are read by index. Blank cells become empty
        /// strings.
        /// </summary>
        private DataTable import(IXLRange pRange)
        {
            // The columns are created first, one for each range column, because the values below
            // are set by index and each index must already exist.
            DataTable lTable = new DataTable();
            // i counts from 1 for the column names. It is reused from 0 below as the cell index
            // within a row.
            int i = 1;
            foreach (IXLRangeColumn lCol in pRange.Columns())
            {
                lTable.Columns.Add(i.ToString());
                i++;
            }
            // Rows come in sheet order, so DataTable row k is range row k + 1.
            foreach (IXLRangeRow lRow in pRange.Rows())
            {
                // Rows.Add() with no values appends an empty row, which is then filled by reaching
                // it as the last row of the table.
                lTable.Rows.Add();
                i = 0;
                foreach (IXLCell lCell in lRow.Cells())
                {
                    // Values reach the callers only as text, so each import converts numbers and
                    // dates back itself with Convert, decimal.TryParse or getDateValue.
                    lTable.Rows[lTable.Rows.Count - 1][i] = lCell.Value.ToString();
                    i++;
                }
            }
            // The method returns a table or throws, never null. The table has no rows only when
            // the range has none.
            return lTable;
        }
        /// <summary>
        /// Reads the first sheet of a file into a DataTable for the caller, with no database
        /// changes. The loaded workbook replaces mWorkBook and mWorkSheet, so calling this on an
        /// object that is building a report drops that report.
        /// </summary>
        public DataTable ImportGlCodes(string pFilePath)
        {
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                // LastRowUsed gives null for a sheet with no used cells. An empty sheet therefore
                // throws here and ends in the message and the null result.
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();

                // Twenty-two columns are read from row 1 down to the last used row. Null is
                // returned after a message if the file cannot be read.
                return import(mWorkSheet.Range(1, 1, lLastRow, 22));
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("There was a problem opening the document", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                SdlBase.SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }
            return null;
        }
        /// <summary>
        /// Turns each row below the header into a saved contact. When the row gives arrival,
        /// departure and room, it also makes a reservation with that contact and an optional travel
        /// agent attached. Problems with single rows are logged and the loop moves on. The user
        /// sees one closing message, plus one message for each row that throws outside the
        /// reservation step.
        /// </summary>
        public void ImportContacts(string pFilePath)
        {
            // The wait dialog is made before the try so that the catch and the end of the method
            // can both close it. kill runs again at the end even after the catch has called it.
            SulWaitDiag mWait = new SulWaitDiag("Opening Document\n\nPlease wait...", "");
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                // An empty sheet has no used row and fails here, ending in the "problem opening
                // the document" message with no row processed.
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();

                // Thirty-seven columns are read. Index 0 is Title, 1-2 first and last name, 3-5
                // phones, 6 email and 7 comment. Indexes 8-12 are the postal address and 13-17 the
                // home address. Indexes 18-29 are reservation fields, and 30-36 are the travel
                // agent's title, names, phones and email.
                System.Data.DataTable dt = import(mWorkSheet.Range(2, 1, lLastRow, 37));
                if (dt != null)
                {
                    SdlContact lContact;
                    SdhReservation lReservation;

                    // Set by rows skipped for a missing last name, bad dates, or a failed contact
                    // or reservation save. It alone picks the closing message, so rows that fail
                    // in other ways still allow the success text.
                    bool lError = false;

                    // Index i is sheet row i + 2, because the range starts at row 2. The progress
                    // text counts from 1, so "Contact 1" is sheet row 2.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        mWait.changeLabel("Importing Contact " + (i + 1) + " of " + dt.Rows.Count + "\n\nPlease wait...");
                        try
                        {
                            // The last name is the only required contact field. A row without one
                            // is logged, flagged as an error and skipped.
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2])))
                            {
                                SdlDB.WriteLog(new Exception("Could not import contact " + (i + 1) + " of " + dt.Rows.Count + " -  No Last name specified"), SdlDB.LogType.Error);
                                lError = true;
                                continue;
                            }

                            // The contact object is loaded with no arguments and then filled from
                            // the row. Fields left blank in the sheet keep whatever LoadContact
                            // put in them.
                            lContact = SdlDB.DBServer.LoadContact();

                            string lTitle = "";
                            // The venue is read once per row for DefaultTitleID, which is used
                            // whenever a title cell is empty, for the guest here and for the agent
                            // below.
                            SdlVenueInfo lSDLVenue = SdlDB.DBServer.GetActiveVenue();

                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[0])))
                            {
                                lTitle = getValue(dt.Rows[i].ItemArray[0]);
                                // Titles are matched by exact, case-sensitive name. An unknown
                                // title is added to SdlTitles as active. A failed insert is only
                                // logged, and the new ID is kept on the contact.
                                SdlLookupElement lTemp = SdlCache.LuLookupTitlesActive.list.Find(delegate (SdlLookupElement T) { return T.name == lTitle; });
                                if (lTemp != null)
                                {
                                    lContact.TitleID = lTemp.ID;
                                }
                                if (lTemp == null)
                                {
                                    //not found - so create a new one.
                                    lContact.TitleID = SdlDB.DBServer.GetnextValueSequence("SdlTitles");
                                    // The ID goes through SdlDB.SQLSetIdStr, the title through
                                    // SdlDB.SQLString and the active flag through SdlDB.SQLBoolean
                                    // before they are joined into one INSERT statement.
                                    string lSQLStr;
                                    //Insert the new record in this client's db
                                    lSQLStr = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + SdlDB.SQLSetIdStr(lContact.TitleID) + ", " + SdlDB.SQLString(lTitle) + ", " + SdlDB.SQLBoolean(true) + ")";
                                    // A result of 0 or less from SetDataSet1 is treated as no row
                                    // inserted.
                                    if (SdlDB.DBServer.SetDataSet1(lSQLStr) <= 0)
                                    {
                                        SdlDB.WriteLog(new Exception("Could not insert title " + lTitle + " of " + dt.Rows.Count), SdlDB.LogType.Error);
                                    }
                                    // The cached titles are loaded again, so the next row with this title finds it.
                                    SdlCache.LuLookupTitlesActive = null;
                                }
                            }
                            else
                            {
                                // With no title in the sheet, the venue's DefaultTitleID is used,
                                // so the title is never left as LoadContact set it.
                                lContact.TitleID = lSDLVenue.DefaultTitleID;
                            }
                            // Each field below is copied only when its cell is not empty, so an
                            // empty cell never overwrites a loaded value with an empty string.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[1])))
                            { lContact.Firstname = getValue(dt.Rows[i].ItemArray[1]); }
                            // Index 2 was already checked at the top of the row, so this copy
                            // always runs for a row that gets this far.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2])))
                            { lContact.Lastname = getValue(dt.Rows[i].ItemArray[2]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[3])))
                            { lContact.TelNumberCell = getValue(dt.Rows[i].ItemArray[3]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[4])))
                            { lContact.TelNumberHome = getValue(dt.Rows[i].ItemArray[4]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[5])))
                            { lContact.TelNumberWork = getValue(dt.Rows[i].ItemArray[5]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[6])))
                            { lContact.EmailAddress = getValue(dt.Rows[i].ItemArray[6]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[7])))
                            { lContact.Comment = getValue(dt.Rows[i].ItemArray[7]); }

                            bool lFound = false;
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[8])))
                            {
                                // Country names are compared exactly, including case, so "kenya"
                                // does not match "Kenya" and leaves the postal country unset.
                                SdlCountry lCountry = SdlCache.Countries.Find(delegate (SdlCountry C) { return C.Name == getValue(dt.Rows[i].ItemArray[8]);  });
                                // A match whose ID is 0 counts as not found. It neither sets the
                                // country ID nor allows the province, city and code below.
                                if (lCountry != null && lCountry.ID != 0)
                                {
                                    lContact.AddressPostalCntryID = lCountry.ID;
                                    lFound = true;
                                }
                            }

                            // The postal country, province, city and code are set only when the
                            // country name matched a known country with a nonzero ID. The street
                            // address is set regardless.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[8])) && lFound)
                            { lContact.AddressPostalCntry = getValue(dt.Rows[i].ItemArray[8]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[9])) && lFound)
                            { lContact.AddressPostalProv = getValue(dt.Rows[i].ItemArray[9]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[10])) && lFound)
                            { lContact.AddressPostalCity = getValue(dt.Rows[i].ItemArray[10]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[11])))
                            { lContact.AddressPostalAddress = getValue(dt.Rows[i].ItemArray[11]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[12])) && lFound)
                            { lContact.AddressPostalCode = getValue(dt.Rows[i].ItemArray[12]); }

                            bool lFound2 = false;
                            // Index 13 is the home country. It is matched the same way as the
                            // postal country, with its own flag.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[13])))
                            {
                                SdlCountry lCountry = SdlCache.Countries.Find(delegate (SdlCountry C) { return C.Name == getValue(dt.Rows[i].ItemArray[13]); });
                                if (lCountry != null && lCountry.ID != 0)
                                {
                                    lContact.AddressHomeCntryID = lCountry.ID;
                                    lFound2 = true;
                                }
                            }

                            // The home address follows the same rule as the postal one: without a
                            // recognised country, only the street address is kept.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[13])) && lFound2)
                            { lContact.AddressHomeCntry = getValue(dt.Rows[i].ItemArray[13]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[14])) && lFound2)
                            { lContact.AddressHomeProv = getValue(dt.Rows[i].ItemArray[14]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[15])) && lFound2)
                            { lContact.AddressHomeCity = getValue(dt.Rows[i].ItemArray[15]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[16])))
                            { lContact.AddressHomeAddress = getValue(dt.Rows[i].ItemArray[16]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[17])) && lFound2)
                            { lContact.AddressHomeCode = getValue(dt.Rows[i].ItemArray[17]); }

                            // The contact is saved before anything about the reservation.
                            // SaveContact takes it by ref, and the ContactID read after it is what
                            // AddContact links below.
                            if (SdlDB.DBServer.SaveContact(ref lContact, SdlCache.ActiveUserID))
                            {
                                // A reservation is created only when arrival, departure and room
                                // are all filled in.
                                if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[18]))
                                    &&
                                    !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[19]))
                                    &&
                                    !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[20]))
                                    )
                                {
                                    ////////////RESERVATIONS 
                                    try
                                    {
                                        // A loaded reservation object is filled from indexes 18 to
                                        // 29.
                                        lReservation = SdlDB.DBServer.LoadReservation();

                                        // Both dates go through getDateValue. Text it cannot read
                                        // throws into the reservation catch below, after the
                                        // contact has already been saved.
                                        lReservation.DateArrival = getDateValue(dt.Rows[i].ItemArray[18]);
                                        lReservation.DateDeparture = getDateValue(dt.Rows[i].ItemArray[19]);
                                        // Departure must be at least one day after arrival.
                                        // Otherwise the row is logged and skipped, but the contact
                                        // saved above stays.
                                        if (lReservation.DateDeparture.Date <= lReservation.DateArrival.Date)
                                        {
                                            SdlDB.WriteLog(new Exception("Could not import contact " + lContact.Firstname + " " + lContact.Lastname + " - Incorrect date format "), SdlDB.LogType.Error);
                                            lError = true;
                                            // continue leaves the reservation try and goes on to
                                            // the next row. Nothing of the reservation has been
                                            // saved or linked at this point.
                                            continue;
                                        }

                                        string lProductName = getValue(dt.Rows[i].ItemArray[20]);
                                        // The room is looked up by the text in index 20 through
                                        // SdlCache.GetProductID. A result of 0 or less means no
                                        // room has that name.
                                        lReservation.ProductID = SdlCache.GetProductID(lProductName);
                                        // If the room is unknown, the reservation is dropped
                                        // without setting lError. The final message can therefore
                                        // still report success.
                                        if (lReservation.ProductID <= 0)
                                        {
                                            SdlDB.WriteLog(new Exception("Could not import reservation for contact : " + lContact.Firstname + " " + lContact.Lastname + "\n could not find room :" + lProductName), SdlDB.LogType.Error);
                                            continue;
                                        }

                                        // A reservation that overlaps another on the same room is
                                        // stored as temporary instead of being refused.
                                        if (SdlDB.DBServer.CountReservationsOnProduct1(lReservation.DateArrival, lReservation.DateDeparture, "", "", lReservation.ProductID, lReservation.ReservationID) > 0)
                                        {
                                            // The count is made from the dates, the room and this
                                            // reservation's own ID. The reservation is saved
                                            // either way, only with a different IsTempStorage
                                            // value.
                                            lReservation.IsTempStorage = true;
                                        }
                                        else
                                        {
                                            lReservation.IsTempStorage = false;
                                        }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[21])))
                                        {
                                            // Guest counts must be whole numbers that fit in
                                            // Int16. Text here throws and is caught by the
                                            // reservation handler, so no error flag is set.
                                            lReservation.Adults = Convert.ToInt16(getValue(dt.Rows[i].ItemArray[21]));
                                        }
                                        else
                                        {
                                            // With no adult count the reservation gets one adult,
                                            // while each of the three child counts defaults to 0.
                                            lReservation.Adults = 1;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[22])))
                                        {
                                            lReservation.Child1 = Convert.ToInt16(getValue(dt.Rows[i].ItemArray[22]));
                                        }
                                        else
                                        {
                                            lReservation.Child1 = 0;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[23])))
                                        {
                                            lReservation.Child2 = Convert.ToInt16(getValue(dt.Rows[i].ItemArray[23]));
                                        }
                                        else
                                        {
                                            lReservation.Child2 = 0;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[24])))
                                        {
                                            lReservation.Child3 = Convert.ToInt16(getValue(dt.Rows[i].ItemArray[24]));
                                        }
                                        else
                                        {
                                            lReservation.Child3 = 0;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[25])))
                                        {
                                            // Only status codes 0-4 are kept. Any other number
                                            // becomes 0, and non-numeric text throws.
                                            switch (Convert.ToInt32(getValue(dt.Rows[i].ItemArray[25])))
                                            {
                                                case 0:
                                                    lReservation.ReservationStatusID = 0;
                                                    break;
                                                case 1:
                                                    lReservation.ReservationStatusID = 1;
                                                    break;
                                                case 2:
                                                    lReservation.ReservationStatusID = 2;
                                                    break;
                                                case 3:
                                                    lReservation.ReservationStatusID = 3;
                                                    break;
                                                case 4:
                                                    lReservation.ReservationStatusID = 4;
                                                    break;
                                                default:
                                                    lReservation.ReservationStatusID = 0;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            lReservation.ReservationStatusID = 0;
                                        }

                                        // The market categories are loaded from the database again
                                        // for every row that names one, and are then filtered to
                                        // the active entries.
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[26])))
                                        {
                                            // The market category and Text3 lookups match active
                                            // entries by exact name. An unknown name sets the ID
                                            // to 0.
                                            SdlMarketCategory lCat = SdlDB.DBServer.LoadAllMarketCategories().Where(R => R.IsActive == true).ToList().Find(delegate (SdlMarketCategory C) { return C.Name == getValue(dt.Rows[i].ItemArray[26]); });
                                            if (lCat != null)
                                            {
                                                lReservation.MarketCatID = lCat.MarketCategoryID;
                                            }
                                            else
                                            {
                                                lReservation.MarketCatID = 0;
                                            }
                                        }

                                        // Index 27 goes to UserText1 and index 29 to UserText3.
                                        // Index 28 between them is the Text3 lookup, not free
                                        // text.
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[27])))
                                        { lReservation.UserText1 = getValue(dt.Rows[i].ItemArray[27]); }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[28])))
                                        {
                                            // As with market categories, the active Text3 list is
                                            // loaded again for each row that names one.
                                            SdlReservationTextThree lText3 = SdlDB.DBServer.LoadAllReservationText3s().Where(R => R.IsActive == true).ToList().Find(delegate (SdlReservationTextThree C) { return C.Name == getValue(dt.Rows[i].ItemArray[28]); });
                                            if (lText3 != null)
                                            {
                                                lReservation.ReservationText3ID = lText3.ReservationText3ID;
                                            }
                                            else
                                            {
                                                lReservation.ReservationText3ID = 0;
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[29])))
                                        { lReservation.UserText3 = getValue(dt.Rows[i].ItemArray[29]); }

                                        // The guest is linked first, so the guest is on the
                                        // reservation whether or not an agent follows.
                                        SdlDB.DBServer.AddContact(ref lReservation, lContact.ContactID);

                                        ////////////travel agent
                                        SdlContact lAgent = SdlDB.DBServer.LoadContact();

                                        // An agent object is loaded for every reservation row, but
                                        // it is saved only if it ends up with a first or last
                                        // name. A title in index 30 is still inserted into
                                        // SdlTitles when unknown, even if the row names no agent.
                                        string lTitle2 = "";

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[30])))
                                        {
                                            lTitle2 = getValue(dt.Rows[i].ItemArray[30]);
                                            SdlLookupElement lTemp = SdlCache.LuLookupTitlesActive.list.Find(delegate (SdlLookupElement T) { return T.name == lTitle2; });
                                            if (lTemp != null)
                                            {
                                                lAgent.TitleID = lTemp.ID;
                                            }
                                            if (lTemp == null)
                                            {
                                                //not found - so create a new one.
                                                lAgent.TitleID = SdlDB.DBServer.GetnextValueSequence("SdlTitles");
                                                string lSQLStr;
                                                //Insert the new record in this client's db
                                                lSQLStr = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + SdlDB.SQLSetIdStr(lAgent.TitleID) + ", " + SdlDB.SQLString(lTitle2) + ", " + SdlDB.SQLBoolean(true) + ")";
                                                if (SdlDB.DBServer.SetDataSet1(lSQLStr) <= 0)
                                                {
                                                    SdlDB.WriteLog(new Exception("Could not insert title 2 " + lTitle2 + " of " + dt.Rows.Count), SdlDB.LogType.Error);
                                                }
                                                SdlCache.LuLookupTitlesActive = null;
                                            }
                                        }
                                        else
                                        {
                                            // With no agent title, the venue default is used, as
                                            // for the guest.
                                            lAgent.TitleID = lSDLVenue.DefaultTitleID;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[31])))
                                        { lAgent.Firstname = getValue(dt.Rows[i].ItemArray[31]); }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[32])))
                                        { lAgent.Lastname = getValue(dt.Rows[i].ItemArray[32]); }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[33])))
                                        { lAgent.TelNumberCell = getValue(dt.Rows[i].ItemArray[33]); }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[34])))
                                        { lAgent.TelNumberHome = getValue(dt.Rows[i].ItemArray[34]); }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[35])))
                                        { lAgent.TelNumberWork = getValue(dt.Rows[i].ItemArray[35]); }
                                        if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[36])))
                                        { lAgent.EmailAddress = getValue(dt.Rows[i].ItemArray[36]); }

                                        // An agent is saved and linked only when the row names one. The
                                        // reservation is saved last, so both contacts are attached to it.
                                        if ((!string.IsNullOrEmpty(lAgent.Firstname) || !string.IsNullOrEmpty(lAgent.Lastname)) && SdlDB.DBServer.SaveContact(ref lAgent, SdlCache.ActiveUserID))
                                        {
                                            // The agent is linked only after its save has given it
                                            // a ContactID.
                                            SdlDB.DBServer.AddContact(ref lReservation, lAgent.ContactID);
                                        }

                                        // The reservation is saved last, with both links in place.
                                        // If this save fails, the guest and any agent stay saved
                                        // without the reservation.
                                        if (!SdlDB.DBServer.SaveReservation(ref lReservation, SdlCache.ActiveUserID))
                                        {
                                            SdlDB.WriteLog(new Exception("Could not import reservation for contact : " + lContact.Firstname + " " + lContact.Lastname), SdlDB.LogType.Error);
                                            lError = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any exception in the reservation step is logged here
                                        // without changing lError. The loop goes on to the next
                                        // row with the contact already saved.
                                        SdlDB.WriteLog(ex, SdlDB.LogType.Error);
                                    }
                                }

                            }
                            else
                            {
                                // A contact that fails to save gets no reservation, and the row
                                // counts as an error.
                                SdlDB.WriteLog(new Exception("Could not import contact : " + lContact.Firstname + " " + lContact.Lastname), SdlDB.LogType.Error);
                                lError = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The wait dialog is closed on the first failing row, but the loop
                            // goes on with the remaining rows.
                            mWait.kill();
                            // A message box is shown for each row that throws here, so a file with
                            // many bad rows shows many boxes.
                            System.Windows.Forms.MessageBox.Show("There was a problem importing the Contact", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            SdlDB.WriteLog(ex, SdlDB.LogType.Error);
                        }

                    }
                    // Only lError chooses the closing text. Rows that threw above have already
                    // shown their own message and do not change it.
                    if (lError)
                    {
                        System.Windows.Forms.MessageBox.Show("There was a problem importing some contacts", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Contacts imported successfully", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure before the loop, such as a file that cannot be opened, ends here
                // without any row being processed and without the closing message.
                mWait.kill();
                System.Windows.Forms.MessageBox.Show("There was a problem opening the document", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                SdlBase.SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }

            // Runs on every path, including after the catch above has already closed the dialog.
            mWait.kill();
        }
        /// <summary>
        /// Reads a stock count sheet into one stock-take schedule. Index 0 names the product, index
        /// 3 is its count, index 4 names a small product and index 6 is the loose count of it.
        /// Indexes 2 and 5 only decide whether a row is counted at all. Each accepted row is saved
        /// as a recording for pStorageAreaID, the schedule is then completed, and problems come
        /// back as lines in pErrorMessage instead of message boxes.
        /// </summary>
        public void ImportStockTake(string pFilePath, int pStockTakeScheduleID, int pStorageAreaID, out string pErrorMessage)
        {
            // Each problem appends a line that starts with a newline, so an empty result means no
            // row or file error was recorded.
            pErrorMessage = "";
            SulWaitDiag mWait = new SulWaitDiag("Opening Document\n\nPlease wait...", "");
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();
                // This range starts at row 1, so DataTable row 0 is the header. The loops below
                // start at index 1 to pass over it.
                System.Data.DataTable dt = import(mWorkSheet.Range(1, 1, lLastRow, 8));



                if (dt != null)
                {
                    // lNumOfRows is the number of rows that will be imported, for the progress
                    // text. lCompletedRows counts those reached so far.
                    int lNumOfRows = 0;
                    int lCompletedRows = 0;
                    // The split parts are written back into the row's cells from column 1 on;
                    // parts beyond the row's last column are dropped.
                    if (System.IO.Path.GetExtension(pFilePath) == ".csv")
                    { //remove the spaces from the bar code (if any)
                        for (int lRow = 0; lRow < dt.Rows.Count; lRow++)
                        {
                            // For example, a cell reading "A12, 3 ,4" writes "A12" to index 1, "3"
                            // to index 2 and "4" to index 3. The header row at index 0 is
                            // rewritten the same way.
                            string[] lTemp = dt.Rows[lRow].ItemArray[1].ToString().Split(new char[] { ',' });
                            for (int i = 0; i < lTemp.Length && i + 1 < dt.Columns.Count; i++)
                            {
                                dt.Rows[lRow][i + 1] = lTemp[i].Trim();
                            }
                        }
                    }

                    //START FROM ROW NUMBER 2 AS THE FIRST ROW IS THE HEADER ROW
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        // Declared inside the loop but before the try, so the catch below knows
                        // which product, if any, the failing row had reached.
                        SdhProduct lProduct = null;
                        // The total is counted once, on the first pass, so the wait label can show
                        // "n of total". It uses the same tests as the skips below, so
                        // lCompletedRows never exceeds lNumOfRows.
                        if (lNumOfRows == 0)
                        {
                            //START FROM ROW NUMBER 2 AS THE FIRST ROW IS THE HEADER ROW
                            for (int k = 1; k < dt.Rows.Count; k++)
                            {
                                //cHECK IF THE PRODUCT NAME IS NOT EMPTY
                                if (!string.IsNullOrEmpty(getValue(dt.Rows[k].ItemArray[0])))
                                {
                                    //Check if at least ONE field with a value and continue if that is the case....the other empty values will just be zero
                                    if (!string.IsNullOrEmpty(getValue(dt.Rows[k].ItemArray[2]))
                                        || !string.IsNullOrEmpty(getValue(dt.Rows[k].ItemArray[3]))
                                        || !string.IsNullOrEmpty(getValue(dt.Rows[k].ItemArray[4]))
                                        || !string.IsNullOrEmpty(getValue(dt.Rows[k].ItemArray[5]))
                                        )
                                    {
                                        // If no row passes these tests, lNumOfRows stays 0 and
                                        // this count is made again on every pass of the outer
                                        // loop. In that case no row passes the skips below either.
                                        lNumOfRows++;
                                    }

                                }
                            }
                        }

                        // Each row has its own try, so one bad row does not stop the rest. Its
                        // failure is handled by the catch at the end of the loop body.
                        try
                        {
                            // Rows without a product name, and rows with indexes 2 to 5 all empty,
                            // are skipped without a message. These two tests match the count made
                            // above.
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[0])))
                            { continue; }

                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2]))
                                && string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[3]))
                                && string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[4]))
                                && string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[5]))
                                )
                            {
                                continue;
                            }

                            // Counted only after both skips, so the progress text reaches
                            // "lNumOfRows of lNumOfRows" on the last row imported.
                            lCompletedRows++;
                            mWait.changeLabel("Importing product " + lCompletedRows + " of " + lNumOfRows + "\n\nPlease wait...");

                            // A row needs a count in column 4 (index 3) or a small-product count
                            // in column 7 (index 6). A row with only other columns filled is
                            // reported as "Value is empty".
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[3])) && string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[6])))
                            {
                                pErrorMessage += "\n" + getValue(dt.Rows[i].ItemArray[0]) + " (Value is empty)";
                                continue;
                            }

                            // Only active stock items are matched, by exact and case-sensitive
                            // name. The first match in SdlCache.Products is used.
                            string lTemp = getValue(dt.Rows[i].ItemArray[0]);
                            foreach (SdhProduct lProd in SdlCache.Products)
                            {
                                if (lProd.IsActive && lProd.IsStockItem && lProd.Name == lTemp)
                                {
                                    lProduct = lProd;
                                    break;
                                }
                            }
                            if (lProduct == null)
                            {
                                // A name that matches no active stock item is reported and passed
                                // over before anything is saved for it.
                                pErrorMessage += "\n" + lTemp + " (Could not find product)";
                                continue;
                            }

                            // Stays 0 when index 3 is empty, which is allowed when a loose count
                            // in index 6 supplies the amount.
                            decimal lNewQty = 0;
                            string lCurrentValue = getValue(dt.Rows[i].ItemArray[3]);
                            if (!string.IsNullOrEmpty(lCurrentValue))
                            {
                                // Convert.ToDecimal uses the current culture, so "1.5" and "1,5"
                                // are read by the machine's settings. Text that is not a number
                                // throws, and the catch below then takes the product off the stock
                                // list.
                                lNewQty = Convert.ToDecimal(lCurrentValue);
                            }
                            // Counts are converted to the product's stored unit. Each truncates
                            // the fraction: 3.7 becomes 3. Bulk weights are multiplied by
                            // 1,000,000: 2.5 becomes 2,500,000. Bulk volumes are multiplied by
                            // 1000: 0.75 becomes 750. Non-bulk items are multiplied by the
                            // SalesQuantity of one unit. If SalesQuantity is 0, the count is left
                            // unchanged.
                            switch ((Enums.MeasurementTypes)lProduct.MeasurementTypeID)
                            {
                                // A measurement type other than these three leaves the entered
                                // count as it is.
                                case Enums.MeasurementTypes.Each:
                                    lNewQty = (int)lNewQty;
                                    break;
                                case Enums.MeasurementTypes.Weights:
                                    if (lProduct.IsBulkProduct)
                                    {
                                        lNewQty = lNewQty * 1000000;//convert to Mg
                                    }
                                    else if (lProduct.SalesQuantity > 0)
                                    {
                                        lNewQty = lNewQty * lProduct.SalesQuantity;//convert to Mg
                                    }
                                    break;
                                case Enums.MeasurementTypes.Volumes:
                                    if (lProduct.IsBulkProduct)
                                    {
                                        lNewQty = lNewQty * 1000;
                                    }
                                    else if (lProduct.SalesQuantity > 0)
                                    {
                                        lNewQty = lNewQty * lProduct.SalesQuantity;
                                    }
                                    break;
                            }

                            // Loose units of a matching small product are added in that product's
                            // own unit. For example, 2 full items counted plus 3 loose units of
                            // 250 gives 2 × SalesQuantity + 750. A small-product name that is not
                            // found adds nothing and reports nothing.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[4])) && !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[6])))
                            {
                                // Declared before the try so its catch can name the small product
                                // in the message.
                                SdhProduct lSmallProduct = null;
                                try
                                {
                                    string smallProductName = getValue(dt.Rows[i].ItemArray[4]);
                                    // Small products are matched by IsSmallProduct, IsActive and
                                    // exact name. Unlike the main product, they need not be stock
                                    // items.
                                    lSmallProduct = SdlCache.Products.FirstOrDefault(p => p.IsSmallProduct && p.IsActive && p.Name == smallProductName);
                                    if (lSmallProduct != null)
                                    {
                                        // A loose count that is not a number throws into the catch
                                        // below, which reports it under the small product's name.
                                        // The main count is still saved, without the loose units.
                                        decimal count = Convert.ToDecimal(getValue(dt.Rows[i].ItemArray[6]));
                                        // A small product with a SalesQuantity of 0 or less adds
                                        // nothing to the count.
                                        if (lSmallProduct.SalesQuantity > 0)
                                        {
                                            lNewQty = lNewQty + (count * lSmallProduct.SalesQuantity);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (lSmallProduct != null)
                                    {
                                        pErrorMessage += "\n" + lSmallProduct.Name + " (" + ex.Message + ")";
                                    }
                                }
                            }

                            // Each recording is stamped with DateTime.Now and the active user at
                            // the moment the row is saved.
                            SdlDB.DBServer.SaveStockTakeRecording(pStockTakeScheduleID, lProduct.ProductID, SdlCache.ActiveUserID, DateTime.Now, lNewQty, pStorageAreaID);

                        }
                        catch (Exception ee)
                        {
                            // If saving a counted row fails, that product is taken off the
                            // schedule's stock list. Its name and the error go into pErrorMessage.
                            if (lProduct != null)
                            {
                                SdlDB.DBServer.RemoveProductFromStockList(pStockTakeScheduleID, lProduct.ProductID);
                                pErrorMessage += "\n" + lProduct.Name + " (" + ee.Message + ")";
                            }
                        }
                    }
                    // The schedule is completed even when some rows failed. Those failures are
                    // reported only through pErrorMessage.
                    if (SdlDB.DBServer.CompleteStockTakeSchedule(pStockTakeScheduleID, SdlCache.ActiveUserID))
                    {
                        // The activity entry is written only when CompleteStockTakeSchedule
                        // reports success.
                        SdlDB.DBServer.AddActivity("User completed stock take #" + pStockTakeScheduleID, Enums.ActivityCategory.StockTake, -1, SdlCache.ActiveUserID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reaching here means the file could not be read or completing the schedule threw.
                // If the file could not be read, the schedule is not completed.
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
                pErrorMessage += "\n" + ex.Message;
            }
            mWait.kill();

        }

        /// <summary>
        /// Creates one corporate account for each row below the header that names a company. The
        /// seventeen columns are name, country, account number, VAT number, phone, fax and email,
        /// then postal and work addresses of country, province, city, street and code each. The
        /// closing message reports how many saves succeeded.
        /// </summary>
        public void ImportCompanies(string pFilePath)
        {
            SulWaitDiag mWait = new SulWaitDiag("Opening Document\n\nPlease wait...", "");
            // Both counters are declared outside the try so the closing message can use them after
            // a failure. lSaved counts only successful SaveAccount calls.
            int lSaved = 0;
            int lTotal = 0;
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();
                System.Data.DataTable dt = import(mWorkSheet.Range(2, 1, lLastRow, 17));
                // lTotal counts every row below the header, including blank rows. The closing
                // "Saved x of y" can therefore show fewer saved even when nothing failed.
                lTotal = dt.Rows.Count;
                if (dt != null)
                {
                    // A fresh account object is loaded for each row below, so values never carry
                    // over from one row to the next.
                    SdlAccount lDC;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        mWait.changeLabel("Importing Account " + (i + 1) + " of " + dt.Rows.Count + "\n\nPlease wait...");
                        try
                        {
                            // Rows without a company name in column 1 are skipped. Each saved
                            // company is a corporate account, type 3.
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[0]))) { continue; }

                            lDC = SdlDB.DBServer.LoadAccount();
                            lDC.accountTypeID = 3;//it is a Corperate Account by default
                            lDC.name = getValue(dt.Rows[i].ItemArray[0]);

                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[1])))
                            {
                                // Country names must match exactly. An unknown name leaves the
                                // country ID unchanged.
                                foreach (SdlCountry lCountry in SdlCache.Countries)
                                {
                                    if (lCountry.Name == getValue(dt.Rows[i].ItemArray[1]))
                                    {
                                        // Only the first exact match is used.
                                        lDC.countryID = lCountry.ID;
                                        break;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2]))) { lDC.AccountNumber = getValue(dt.Rows[i].ItemArray[2]); }
                            // A VAT number marks the account as taxed.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[3]))) { lDC.VATRegNumber = getValue(dt.Rows[i].ItemArray[3]); lDC.Taxed = true; }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[4]))) { lDC.telNo = getValue(dt.Rows[i].ItemArray[4]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[5]))) { lDC.faxNo = getValue(dt.Rows[i].ItemArray[5]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[6]))) { lDC.emailAddress = getValue(dt.Rows[i].ItemArray[6]); }

                            // Unlike in ImportContacts, the province, city, street and code below
                            // are copied whether or not the country name was found.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[7])))
                            {
                                foreach (SdlCountry lCountry in SdlCache.Countries)
                                {
                                    if (lCountry.Name == getValue(dt.Rows[i].ItemArray[7]))
                                    {
                                        lDC.AddressPostalCntryID = lCountry.ID;
                                        break;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[8]))) { lDC.AddressPostalProv = getValue(dt.Rows[i].ItemArray[8]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[9]))) { lDC.AddressPostalCity = getValue(dt.Rows[i].ItemArray[9]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[10]))) { lDC.AddressPostalAddress = getValue(dt.Rows[i].ItemArray[10]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[11]))) { lDC.AddressPostalCode = getValue(dt.Rows[i].ItemArray[11]); }

                            // Index 12 is the work-address country, matched the same way as the
                            // other two.
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[12])))
                            {
                                foreach (SdlCountry lCountry in SdlCache.Countries)
                                {
                                    if (lCountry.Name == getValue(dt.Rows[i].ItemArray[12]))
                                    { lDC.AddressWorkCntryID = lCountry.ID; break; }
                                }
                            }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[13]))) { lDC.AddressWorkProv = getValue(dt.Rows[i].ItemArray[13]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[14]))) { lDC.AddressWorkCity = getValue(dt.Rows[i].ItemArray[14]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[15]))) { lDC.AddressWorkAddress = getValue(dt.Rows[i].ItemArray[15]); }
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[16]))) { lDC.AddressWorkCode = getValue(dt.Rows[i].ItemArray[16]); }

                            // A false result is not logged. The row simply does not add to lSaved.
                            if (SdlDB.DBServer.SaveAccount(ref lDC, SdlCache.ActiveUserID))
                            {
                                lSaved += 1;
                            }

                            // The account cache is reloaded after every row, not only after a
                            // successful save.
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                        catch (Exception ex)
                        { SdlDB.WriteLog(ex, SdlDB.LogType.Error); }
                    }
                }

            }
            catch (Exception ex)
            {
                // When the file cannot be read, lTotal is still 0, so the closing message then
                // reads "Saved 0 of 0 rows".
                mWait.kill();
                System.Windows.Forms.MessageBox.Show("There was a problem opening the document", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                SdlBase.SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }

            mWait.kill();
            // This message is shown on every path through the method, after the error message if
            // there was one.
            System.Windows.Forms.MessageBox.Show("Saved " + lSaved + " of " + lTotal + " rows", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
        /// <summary>
        /// Adds each new product named in the sheet, creating its product type and sub-category
        /// when missing. Rows whose product name is already known change nothing and go to
        /// ExistingProducts, while new products saved with an ID go to AddedProducts.
        /// </summary>
        public void ImportProducts(string pFilePath)
        {
            SulWaitDiag mWait = new SulWaitDiag("Opening Document\n\nPlease wait...", "");
            // The lists are recreated on each call, so they hold only this import's results.
            AddedProducts = new List<SdhProduct>();
            ExistingProducts = new List<SdhProduct>();
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();
                // Fifteen columns are read. Index 0 is type, 1 sub-category, 2 name, 3 description
                // and 4-5 price and cost. Indexes 6-11 are the sale, purchase, out, stock, recipe
                // and issue flags. Index 12 is the measurement type, 13 the measurement name and
                // 14 the barcode.
                System.Data.DataTable dt = import(mWorkSheet.Range(2, 1, lLastRow, 15));
                if (dt != null)
                {
                    SubCategory lSubCategory;
                    SdhProduct lProduct;
                    SdhProductType lType;

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        mWait.changeLabel("Importing Product " + (i + 1) + " of " + dt.Rows.Count + "\n\nPlease wait...");

                        try
                        {
                            // A row needs a product type in index 0 and a name in index 2. Other
                            // rows are skipped without a log.
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[0]))) { continue; }
                            if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2]))) { continue; }

                            // New objects are loaded for every row, so nothing from an earlier row
                            // carries into this one.
                            lSubCategory = SdlDB.DBServer.LoadSubCategory();
                            lProduct = SdlDB.DBServer.LoadProduct2();

                            lType = SdlDB.DBServer.LoadProductType();
                            if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[0])))
                            {
                                lType.Name = getValue(dt.Rows[i].ItemArray[0]);
                                // The type's description is its name.
                                lType.Description = lType.Name;
                                bool lFound = false;
                                // With no cached types nothing can match, so the type is saved as
                                // new.
                                if (SdlCache.ProductTypes != null)
                                {
                                    foreach (SdhProductType lCompType in SdlCache.ProductTypes)
                                    {
                                        // Types are matched by trimmed, case-insensitive name. A
                                        // new type is saved and the cache reloaded. If saving
                                        // fails, the row is skipped.
                                        if (0 == string.Compare(lCompType.Name.Trim(), lType.Name.Trim(), true))
                                        {
                                            lFound = true;
                                            lType.ProductTypeID = lCompType.ProductTypeID;
                                            break;
                                        }
                                    }
                                }
                                if (!lFound)
                                {
                                    // The ID is set to -1 before saving, and SaveProductType takes
                                    // the type by ref. The ID it holds afterwards is what the
                                    // sub-category and the product below are given.
                                    lType.ProductTypeID = -1;
                                    lType.VenueID = SdlCache.ActiveVenueID;
                                    if (SdlDB.DBServer.SaveProductType(ref lType))
                                    {
                                        // The type cache is reloaded so that a later row with the
                                        // same type name finds this one instead of saving another.
                                        SdlCache.ProductTypes = SdlDB.DBServer.LoadAllProductTypes1();
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // The sub-category is optional. With index 1 empty, the product
                                // gets whatever SubCategoryID LoadSubCategory gave.
                                if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[1])))
                                {
                                    lSubCategory.Name = getValue(dt.Rows[i].ItemArray[1]);
                                    lSubCategory.Description = lSubCategory.Name;
                                    lFound = false;
                                    if (SdlCache.SubCategories != null)
                                    {
                                        foreach (SubCategory lCompSubCategory in SdlCache.SubCategories)
                                        {
                                            // Sub-categories match by trimmed, case-insensitive
                                            // name, as types do.
                                            if (0 == string.Compare(lCompSubCategory.Name.Trim(), lSubCategory.Name.Trim(), true))
                                            {
                                                lFound = true;
                                                // A sub-category with this name under a different
                                                // product type gives ID -1.
                                                if (lCompSubCategory.ProductTypeID == lType.ProductTypeID)
                                                {
                                                    lSubCategory.SubCategoryID = lCompSubCategory.SubCategoryID;
                                                }
                                                else
                                                {
                                                    // lFound is still set in this case, so the block
                                                    // below saves no sub-category and the product is
                                                    // given -1.
                                                    lSubCategory.SubCategoryID = -1;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    if (!lFound)
                                    {
                                        // The new sub-category is tied to the type found or
                                        // created above, and the cache is reloaded for later rows.
                                        // The product takes whatever SubCategoryID the save left
                                        // through ref.
                                        lSubCategory.SubCategoryID = -1;
                                        lSubCategory.ProductTypeID = lType.ProductTypeID;
                                        SdlDB.DBServer.SaveSubCategory(ref lSubCategory);
                                        SdlCache.SubCategories = SdlDB.DBServer.LoadAllSubCategories();
                                    }
                                }
                                lProduct.SubCategoryID = lSubCategory.SubCategoryID;
                                lProduct.ProductTypeID = lType.ProductTypeID;
                                if (!string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[2])))
                                {
                                    lProduct.Name = getValue(dt.Rows[i].ItemArray[2]);
                                    // An empty description in index 3 falls back to the product
                                    // name.
                                    if (string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[3]))) { lProduct.Description = lProduct.Name; } else { lProduct.Description = getValue(dt.Rows[i].ItemArray[3]); }

                                    lFound = false;
                                    if (SdlCache.Products != null)
                                    {
                                        foreach (SdhProduct lCompProduct in SdlCache.Products)
                                        {
                                            // Products are matched by trimmed, case-insensitive
                                            // name against all cached products. An existing
                                            // product is only listed in ExistingProducts and is
                                            // never updated.
                                            if (0 == string.Compare(lCompProduct.Name.Trim(), lProduct.Name.Trim(), true))
                                            {
                                                lFound = true;
                                                break;
                                            }
                                        }
                                    }

                                    // Only new names reach this branch. Everything read from
                                    // indexes 4 to 14 is ignored for names already known.
                                    if (!lFound)
                                    {
                                        //this is a new product
                                        decimal lPrice = 0;
                                        decimal lCost = 0;

                                        bool lIsSale = false;
                                        bool lIsOut = false;
                                        bool lIsStockItem = false;
                                        bool lIsRecipe = false;
                                        bool lIsIssue = false;

                                        string lMeasurement = "";
                                        string lMeasurementVolumeName = "";
                                        string lBarcode = "";

                                        // decimal.TryParse uses the current culture and gives 0
                                        // when the text is not a number, so a bad price or cost is
                                        // saved as 0 without a message.
                                        decimal.TryParse(getValue(dt.Rows[i].ItemArray[4]), out lPrice);
                                        decimal.TryParse(getValue(dt.Rows[i].ItemArray[5]), out lCost);
                                        // Each flag column counts as true when it holds any
                                        // non-blank text, so "No" also counts as true.
                                        lIsSale = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[6]).Trim());
                                        bool lIsPurchase = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[7]).Trim());
                                        lIsOut = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[8]).Trim());
                                        lIsStockItem = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[9]).Trim());
                                        lIsRecipe = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[10]).Trim());
                                        lIsIssue = !string.IsNullOrEmpty(getValue(dt.Rows[i].ItemArray[11]).Trim());
                                        // The measurement text is trimmed and upper-cased for the
                                        // "V" and "W" tests below. The measurement name in index
                                        // 13 is only trimmed, so its match is case-sensitive.
                                        lMeasurement = getValue(dt.Rows[i].ItemArray[12]).Trim().ToUpper();
                                        lMeasurementVolumeName = getValue(dt.Rows[i].ItemArray[13]).Trim();
                                        // The barcode is kept exactly as read, without trimming.
                                        lBarcode = getValue(dt.Rows[i].ItemArray[14]);

                                        // A row not marked for sale is never sold, and its price
                                        // in index 4 is ignored.
                                        lProduct.NeverSold = !lIsSale;
                                        if (lIsSale) { lProduct.Price = lPrice; }
                                        // A purchase mark allows buying and takes the cost from
                                        // index 5. Without the mark, the cost is ignored.
                                        if (lIsPurchase)
                                        {
                                            lProduct.CanBePurchased = true;
                                            lProduct.CostPrice = lCost;
                                        }
                                        if (lIsOut)
                                        {
                                            // Without the out mark, NeverIssued keeps the value
                                            // LoadProduct2 gave, unless the issue rule below sets
                                            // it.
                                            lProduct.NeverIssued = false;
                                        }
                                        // Stock item takes priority over recipe. The recipe branch
                                        // runs only when the row is not marked as a stock item.
                                        if (lIsStockItem) { lProduct.IsStockItem = true; lProduct.ReOrderLevel = 0; lProduct.IsRecipe = false; }
                                        if (lIsRecipe && !lIsStockItem)
                                        {
                                            lProduct.IsRecipe = true;
                                            lProduct.IsStockItem = false;
                                            lProduct.CanBePurchased = false;
                                            lProduct.IsBulkProduct = false;
                                        }

                                        // A row marked for issue, with a measurement, and neither
                                        // for sale nor a recipe, becomes a purchasable bulk
                                        // product. It can be issued only if it is also a stock
                                        // item.
                                        if (lIsIssue && !string.IsNullOrEmpty(lMeasurement) && !lIsSale && !lIsRecipe)
                                        {
                                            lProduct.IsBulkProduct = true;
                                            lProduct.CanBePurchased = true;
                                            lProduct.NeverSold = true;
                                            // For example, an issue row with a weight that is also
                                            // a stock item can be issued, while the same row
                                            // without the stock mark gets NeverIssued set to true.
                                            lProduct.NeverIssued = (lIsStockItem ? false : true);
                                        }

                                        if (!string.IsNullOrEmpty(lMeasurement))
                                        {
                                            int lMeasurementTypeID = -1;
                                            int lMeasurementID = -1;
                                            // Holds the millilitres or milligrams of the chosen
                                            // entry, taken from AmountInML or AmountInMG.
                                            int lMlOrG = 0;

                                            // A measurement text containing "V" means volume and
                                            // "W" means weight, and V is checked first. Issue
                                            // items use the "Unspecified" entry. Other items use
                                            // the named entry, or the first listed entry when no
                                            // name is given.
                                            if (lMeasurement.Contains("V"))
                                            {
                                                lMeasurementTypeID = (int)Enums.MeasurementTypes.Volumes;
                                                // Entries are scanned in cache order, and the loop
                                                // stops at the first that fits. An issue row finds
                                                // nothing if the list has no "Unspecified" entry.
                                                foreach (ProductVolume lVol in SdlCache.ProductVolumes)
                                                {
                                                    if (lIsIssue && lVol.Name == "Unspecified")
                                                    {
                                                        lMeasurementID = lVol.VolumeID;
                                                        lMlOrG = lVol.AmountInML;
                                                        break;
                                                    }
                                                    if (!lIsIssue)
                                                    {
                                                        if (string.IsNullOrEmpty(lMeasurementVolumeName))
                                                        {
                                                            lMeasurementID = lVol.VolumeID;
                                                            lMlOrG = lVol.AmountInML;
                                                            break;
                                                        }
                                                        else if (lVol.Name == lMeasurementVolumeName)
                                                        {
                                                            lMeasurementID = lVol.VolumeID;
                                                            lMlOrG = lVol.AmountInML;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lMeasurement.Contains("W"))
                                            {
                                                // Weights are handled exactly as volumes, with
                                                // AmountInMG as the amount.
                                                lMeasurementTypeID = (int)Enums.MeasurementTypes.Weights;
                                                foreach (ProductWeight lWeight in SdlCache.ProductWeights)
                                                {
                                                    if (lIsIssue && lWeight.Name == "Unspecified")
                                                    {
                                                        lMeasurementID = lWeight.WeightID;
                                                        lMlOrG = lWeight.AmountInMG;
                                                        break;
                                                    }
                                                    if (!lIsIssue)
                                                    {
                                                        if (string.IsNullOrEmpty(lMeasurementVolumeName))
                                                        {
                                                            lMeasurementID = lWeight.WeightID;
                                                            lMlOrG = lWeight.AmountInMG;
                                                            break;
                                                        }
                                                        else if (lWeight.Name == lMeasurementVolumeName)
                                                        {
                                                            lMeasurementID = lWeight.WeightID;
                                                            lMlOrG = lWeight.AmountInMG;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            // The measurement is applied only when both a type and
                                            // a matching entry were found. Otherwise the product
                                            // keeps the values it was loaded with.
                                            if (lMeasurementTypeID > 0 && lMeasurementID > 0)
                                            {
                                                // SalesQuantity becomes the ml or mg amount of one
                                                // unit. ImportStockTake multiplies the counts of
                                                // non-bulk items by this value.
                                                lProduct.SalesQuantity = lMlOrG;
                                                lProduct.MeasurementTypeID = lMeasurementTypeID;
                                                lProduct.MeasurementID = lMeasurementID;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(lBarcode))
                                        {
                                            // Only a non-empty barcode replaces the loaded one.
                                            lProduct.BarCode = lBarcode;
                                        }

                                        // SaveProduct takes the product by ref. Only a positive
                                        // ProductID afterwards lets the rate and list steps below
                                        // run.
                                        if (SdlDB.DBServer.SaveProduct(ref lProduct))
                                        {
                                            if (lProduct.ProductID > 0)
                                            {
                                                if (!lProduct.NeverSold)
                                                {
                                                    // With no cached rate names, the product is saved
                                                    // without a rate.
                                                    if (SdlCache.RateNames != null)
                                                    {
                                                        // A sellable product is added to the venue's default
                                                        // rate name, or to the first rate name if the
                                                        // default is not found. Its price is then set over
                                                        // 12 months on that rate name.
                                                        SdhRateName lDefaultRateName = SdlCache.RateNames.Find(a => a.RateNameID == SdlCache.ActiveVenueDefaultRateNameID) ?? SdlCache.RateNames.First();
                                                        // If RateNames is an empty list, First() above
                                                        // throws before this point, the row catch shows the
                                                        // import message, and the product stays saved
                                                        // without a rate. Otherwise the product ID is added
                                                        // to the list only once.
                                                        if (!lDefaultRateName.ProductIDs.Contains(lProduct.ProductID))
                                                        {
                                                            lDefaultRateName.ProductIDs.Add(lProduct.ProductID);
                                                            SdlDB.DBServer.SaveRateName(ref lDefaultRateName);
                                                        }
                                                        // Only sellable rows reach here, so the price
                                                        // written is the one read from index 4, or 0 if that
                                                        // text did not parse.
                                                        SdlDB.DBServer.UpdateProductMonthRate(lProduct.ProductID, -1, lDefaultRateName.RateNameID, 12, lProduct.Price);
                                                    }
                                                }
                                                // The product cache is reloaded after each new
                                                // product, so a later row with the same name counts
                                                // as existing instead of being added twice.
                                                SdlCache.Products = SdlDB.DBServer.LoadAllProducts();
                                                // Only products saved with a positive ID are listed.
                                                // A failed save is dropped without a log or a
                                                // message.
                                                this.AddedProducts.Add(lProduct);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The row object is added here, not the cached product
                                        // with the same name.
                                        this.ExistingProducts.Add(lProduct);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A row that throws closes the wait dialog and shows a message, and
                            // then the loop goes on with the next row.
                            mWait.kill();
                            System.Windows.Forms.MessageBox.Show("There was a problem importing the products", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            SdlDB.WriteLog(ex, SdlDB.LogType.Error);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                mWait.kill();
                System.Windows.Forms.MessageBox.Show("There was a problem opening the document", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                SdlBase.SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }
            mWait.kill();
        }

        /// <summary>
        /// Reads one row per revenue date, with twelve confirmed and twelve provisional amounts,
        /// and inserts each as a new SdlRevenue row. All rows are parsed first and inserted after,
        /// so a bad value in any row stops the import before any insert.
        /// </summary>
        public void ImportRevenueProjections(string pFilePath)
        {
            // lRevenue collects the parsed rows. strRevenue is replaced for each row inside the
            // loop, so the one made here is never added.
            List<RevenueStruct> lRevenue = new List<RevenueStruct>();
            RevenueStruct strRevenue = new RevenueStruct();
            strRevenue.ConfirmedAmounts = new decimal[12];
            strRevenue.ProvisionalAmounts = new decimal[12];
            try
            {
                mWorkBook = new XLWorkbook(pFilePath);
                IXLWorksheets lWorkSheets = mWorkBook.Worksheets;
                mWorkSheet = lWorkSheets.Worksheet(1);
                int lLastRow = mWorkSheet.LastRowUsed().RowNumber();
                // The range starts at sheet row 2, so the header row is skipped.
                System.Data.DataTable dt = import(mWorkSheet.Range(2, 1, lLastRow, 25));

                if (dt != null)
                {
                    //Loop thru the list of records and create a list of item objects
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        strRevenue = new RevenueStruct();
                        strRevenue.ConfirmedAmounts = new decimal[12];
                        strRevenue.ProvisionalAmounts = new decimal[12];
                        // A sequence value is taken for every row while parsing, before any
                        // insert, so a later parse failure still uses up the values already taken.
                        strRevenue.RevenueID = SdlDB.DBServer.GetnextValueSequence("SdlRevenue");

                        //Dates
                        string[] lStrDate = getValue(dt.Rows[i].ItemArray[0]).Split(new char[] { '/' });
                        // The date text must have at least three '/'-separated parts in day,
                        // month, year order. "dd/MM/yyyy" gives the year from part 2, the month
                        // from part 1 and the day from part 0. Fewer parts, non-digit parts or an
                        // impossible day throw.
                        strRevenue.RevenueDate = new DateTime(Convert.ToInt32(lStrDate[2]), Convert.ToInt32(lStrDate[1]), Convert.ToInt32(lStrDate[0]));

                        //Confirmed amounts
                        for (int n = 0; n < 12; n++)
                        {
                            // Confirmed month n comes from DataTable index n + 1, so month 1 is
                            // sheet column 2. Convert.ToDecimal throws on an empty cell, so every
                            // amount must be filled in.
                            strRevenue.ConfirmedAmounts[n] = Convert.ToDecimal(getValue(dt.Rows[i].ItemArray[n + 1]));
                        }

                        //Provisional Amounts
                        for (int n = 0; n < 12; n++)
                        {
                            // Provisional month n comes from index n + 13, so month 1 is sheet
                            // column 14.
                            strRevenue.ProvisionalAmounts[n] = Convert.ToDecimal(getValue(dt.Rows[i].ItemArray[n + 13]));
                        }

                        lRevenue.Add(strRevenue);
                    }

                    // The sheet reference is cleared once every row is parsed. mWorkBook still
                    // holds the file that was read.
                    mWorkSheet = null;

                    // Parameter names must match these placeholders exactly. The twelve Confirmed
                    // values come from sheet columns 2-13 and the twelve Provisional values from
                    // columns 14-25.
                    string lSqlStr = "INSERT INTO SdlRevenue (RevenueID, RevenueDate, ConfirmedAmount1, ConfirmedAmount2, ConfirmedAmount3, ConfirmedAmount4, ConfirmedAmount5, ConfirmedAmount6, ConfirmedAmount7, ConfirmedAmount8, ConfirmedAmount9, ConfirmedAmount10, ConfirmedAmount11, ConfirmedAmount12, ProvisionalAmount1, ProvisionalAmount2, ProvisionalAmount3, ProvisionalAmount4, ProvisionalAmount5, ProvisionalAmount6, ProvisionalAmount7, ProvisionalAmount8, ProvisionalAmount9, ProvisionalAmount10, ProvisionalAmount11, ProvisionalAmount12) VALUES (@RevenueID, @Date, @ConfirmedAmount1, @ConfirmedAmount2, @ConfirmedAmount3, @ConfirmedAmount4, @ConfirmedAmount5, @ConfirmedAmount6, @ConfirmedAmount7, @ConfirmedAmount8, @ConfirmedAmount9, @ConfirmedAmount10, @ConfirmedAmount11, @ConfirmedAmount12, @ProvisionalAmount1, @ProvisionalAmount2, @ProvisionalAmount3, @ProvisionalAmount4, @ProvisionalAmount5, @ProvisionalAmount6, @ProvisionalAmount7, @ProvisionalAmount8, @ProvisionalAmount9, @ProvisionalAmount10, @ProvisionalAmount11, @ProvisionalAmount12)";

                    List<DBParam> lParams = new List<DBParam>();
                    foreach (RevenueStruct lRev in lRevenue)
                    {
                        // A new parameter list is made for each row, so no values carry over from
                        // the previous insert.
                        lParams = new List<DBParam>();
                        DBParam lDBParam = new DBParam();
                        lDBParam.Name = "@RevenueID";
                        lDBParam.DBType = System.Data.DbType.Int32;
                        lDBParam.Value = lRev.RevenueID;
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@Date";
                        lDBParam.DBType = System.Data.DbType.DateTime;
                        // The date is sent as DbType.DateTime, not as text, so the database gets
                        // the parsed day, month and year.
                        lDBParam.Value = lRev.RevenueDate;
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount1";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        // ConfirmedAmounts index 0 becomes ConfirmedAmount1. The same shift by one
                        // holds for every amount below.
                        lDBParam.Value = lRev.ConfirmedAmounts[0];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount2";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[1];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount3";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[2];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount4";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[3];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount5";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[4];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount6";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[5];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount7";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[6];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount8";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[7];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount9";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[8];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount10";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[9];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount11";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[10];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ConfirmedAmount12";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ConfirmedAmounts[11];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount1";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[0];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount2";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[1];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount3";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[2];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount4";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[3];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount5";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[4];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount6";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[5];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount7";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[6];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount8";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[7];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount9";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[8];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount10";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[9];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount11";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[10];
                        lParams.Add(lDBParam);
                        lDBParam = new DBParam();
                        lDBParam.Name = "@ProvisionalAmount12";
                        lDBParam.DBType = System.Data.DbType.Decimal;
                        lDBParam.Value = lRev.ProvisionalAmounts[11];
                        lParams.Add(lDBParam);

                        // Each row is inserted by its own SetDataSet2 call. A call that throws
                        // ends the loop through the catch below.
                        SdlDB.DBServer.SetDataSet2(lSqlStr, lParams);
                    }

                    System.Windows.Forms.MessageBox.Show("Revenue projections successfully imported into Semper !", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No revenue projections were found !", "Semper", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }

            }
            catch (Exception ex)
            {
                if (mWorkSheet != null) { mWorkSheet = null; }
                // Any failure is rethrown to the caller, wrapped, unlike the other imports, which
                // show a message box. Rows inserted before the failure stay in the database.
                throw new Exception("Could not import the Revenue projections...", ex);
            }

        }
        /// <summary>
        /// Holds one parsed row until it is inserted. It is a struct, but its two arrays are
        /// references, so each row gets new arrays; reusing one pair would make every entry in the
        /// list share the same amounts.
        /// </summary>
        private struct RevenueStruct
        {
            public int RevenueID;
            public DateTime RevenueDate;
            public decimal[] ConfirmedAmounts;
            public decimal[] ProvisionalAmounts;
        }

        /// <summary>
        /// Sorts the block from (pRow1, pCol1) to (pRow2, pCol2) in place, ignoring case and
        /// leaving blanks out of the order. Any coordinate of 0 or less makes it do nothing.
        /// </summary>
        public void Sort(int pRow1, int pCol1, int pRow2, int pCol2, int pSortCol, bool pAscending)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                // The sort uses the column index within the range: 1 is the range's first column.
                mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2).Sort(pSortCol, pAscending ? XLSortOrder.Ascending : XLSortOrder.Descending, false, true);
            }
        }
        /// <summary>
        /// The margins are in the page-setup unit used by ClosedXML. The sheet is scaled to one
        /// page wide and one page tall on A4.
        /// </summary>
        public void FitToPage()
        {
            // Errors, such as a null sheet after a failed construction, are logged and not thrown.
            try
            {
                mWorkSheet.PageSetup.Margins.Top = 2;
                mWorkSheet.PageSetup.Margins.Bottom = 2;
                mWorkSheet.PageSetup.Margins.Left = 0.64;
                mWorkSheet.PageSetup.Margins.Right = 0.64;
                mWorkSheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
                mWorkSheet.PageSetup.FitToPages(1, 1);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.Error);
            }
        }
        /// <summary>
        /// Works as FitToPage, but with the caller's margins.
        /// </summary>
        public void SetMargins(double left, double right, double top, double bottom)
        {
            try
            {
                // Negative margins are clamped to 0. This also forces A4 and one page.
                mWorkSheet.PageSetup.Margins.Top = top < 0 ? 0 : top;
                mWorkSheet.PageSetup.Margins.Bottom = bottom < 0 ? 0 : bottom;
                mWorkSheet.PageSetup.Margins.Left = left < 0 ? 0 : left;
                mWorkSheet.PageSetup.Margins.Right = right < 0 ? 0 : right;
                mWorkSheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
                mWorkSheet.PageSetup.FitToPages(1, 1);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.Error);
            }
        }
        /// <summary>
        /// Asks the sheet itself, so it sees cells written by any method, not only those counted in
        /// LastRow. On a sheet with no used cells LastRowUsed is null, and this throws.
        /// </summary>
        public int getLastRowUsed()
        {
            return mWorkSheet.LastRowUsed().RowNumber();
        }
        /// <summary>
        /// For a row of 0 or less, a plain object is returned. Passing it to setRow throws an
        /// invalid cast.
        /// </summary>
        public object getRow(int pRow)
        {
            object mTemp = new object();
            if (pRow > 0)
            {
                mTemp = mWorkSheet.Row(pRow);
            }
            return mTemp;
        }
        public void setRow(int pRow, object value, bool pDeleteExisting)
        {
            if (pRow <= 0) { return; }
            // Only the row extent is updated. The copied row's columns do not change LastCol.
            if (pRow > this.mLastRow) { this.mLastRow = pRow; }

            // value must be an IXLRow, as returned by getRow. The row is copied to column 1 of
            // pRow, then the source row is deleted if requested.
            IXLRow lRow = (IXLRow)value;
            mWorkSheet.Cell(pRow, 1).Value = lRow.AsRange();
            // Deleting shifts the rows below the source up by one. When the source is above pRow,
            // the copy moves up too: copying row 3 to row 10 with delete leaves the copy at row 9.
            if (pDeleteExisting) { DeleteRow(lRow.RowNumber()); }
        }

        /// <summary>
        /// Returns the stored value as text, not the text Excel shows with the cell's number
        /// format. Coordinates of 0 or less give an empty string.
        /// </summary>
        public string getCellValue(int pRow, int pCol)
        {
            string mTemp = "";
            if (pRow > 0 && pCol > 0)
            {
                mTemp = mWorkSheet.Cell(pRow, pCol).Value.ToString();
            }
            return mTemp;
        }
        /// <summary>
        /// Returns exactly what getCellValue returns for the same cell.
        /// </summary>
        public string getCellText(int pRow, int pCol)
        {
            string mValue = "";
            if (pRow > 0 && pCol > 0)
            {
                mValue = mWorkSheet.Cell(pRow, pCol).Value.ToString();
            }
            return mValue;
        }
        public void setCellFormula(int pRow, int pCol, int pRow1, int pCol1, string pFormula, int pRow2, int pCol2)
        {
            if (pRow > 0 && pCol > 0 && pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                // The formula is built as text, for example "=(A1+B2)" for operator "+". pFormula
                // is inserted as given.
                mWorkSheet.Cell(pRow, pCol).FormulaA1 = "=(" + getCellName(pRow1, pCol1) + pFormula + getCellName(pRow2, pCol2) + ")";
            }
        }
        /// <summary>
        /// Adds a third operand. Normal operator order applies inside the brackets: "+" and "*"
        /// with A1, B1 and C1 give "=(A1+B1*C1)", where B1*C1 is worked out first.
        /// </summary>
        public void setCellFormula(int pRow, int pCol, int pRow1, int pCol1, string pFormula, int pRow2, int pCol2, string mFormula, int pRow3, int pCol3)
        {
            if (pRow > 0 && pCol > 0 && pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0 && pRow3 > 0 && pCol3 > 0)
            {
                mWorkSheet.Cell(pRow, pCol).FormulaA1 = "=(" + getCellName(pRow1, pCol1) + pFormula + getCellName(pRow2, pCol2) + mFormula + getCellName(pRow3, pCol3) + ")";
            }
        }
        /// <summary>
        /// Sets an A1 formula exactly as given, with no check of its text.
        /// </summary>
        public void setCellFormula1(int pRow, int pCol, string pFormula)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).FormulaA1 = pFormula;
            }
        }
        /// <summary>
        /// R1C1 references are relative to this cell, so "=R[-1]C" refers to the cell directly
        /// above it.
        /// </summary>
        public void setCellFormulaR1C1(int pRow, int pCol, string pFormula)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).FormulaR1C1 = pFormula;
            }
        }
        /// <summary>
        /// For example, cell B2 with "*" and 1.5 gives "=(B2*1.5)".
        /// </summary>
        public void setCellFormulaWithVar(int pRow, int pCol, int pRow1, int pCol1, string pFormula, decimal pVar)
        {
            if (pRow > 0 && pCol > 0 && pRow1 > 0 && pCol1 > 0)
            {
                // pVar is formatted with the current culture. Where that culture uses a decimal
                // comma, the formula text changes.
                mWorkSheet.Cell(pRow, pCol).FormulaA1 = "=(" + getCellName(pRow1, pCol1) + (pFormula + pVar.ToString() + ")");
            }
        }

        /// <summary>
        /// pDevide is optional. The SUM covers the rectangle between the two corner cells.
        /// </summary>
        public void setCellSumFormula(int pRow, int pCol, int pRow1, int pCol1, int pRow2, int pCol2, int pDevide = 0)
        {
            if (pRow > 0 && pCol > 0 && pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                if (pDevide > 0)
                {
                    // This gives, for example, "=SUM(B2:B10) / 3". A pDevide of 0 or less means no
                    // division.
                    mWorkSheet.Cell(pRow, pCol).FormulaA1 = "=SUM(" + getCellName(pRow1, pCol1) + ":" + getCellName(pRow2, pCol2) + ") / " + pDevide.ToString();
                }
                else
                {
                    mWorkSheet.Cell(pRow, pCol).FormulaA1 = "=SUM(" + getCellName(pRow1, pCol1) + ":" + getCellName(pRow2, pCol2) + ")";
                }
            }
        }

        /// <summary>
        /// Same as setCellFormula1. The whole formula text comes from the caller.
        /// </summary>
        public void setCellSumFormula1(int pRow, int pCol, string pFormula)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).FormulaA1 = pFormula;
            }
        }

        /// <summary>
        /// numerator is a number as text, while denominator is a cell address. A denominator of 0
        /// or less is treated as 1, so 50 over a zero cell gives "50". A numerator of 0 or less
        /// gives "0".
        /// </summary>
        public string getDivideStringMonth(string numerator, string denominator)
        {//In Sales summary profit report, the costs are not taxed (Month calculation), the way the rest of the codebase works is costs are taxed.
            // Both numbers start at 0 so the catch can log what had been read before the failure.
            double denominatorDec = 0;
            double numeratorDec = 0;
            try
            {
                denominatorDec = System.Convert.ToDouble(mWorkSheet.Cell(denominator).Value);
                numeratorDec = System.Convert.ToDouble(numerator);
                if (denominatorDec <= 0) { denominatorDec = 1; }
                if (numeratorDec <= 0) { return "0"; }
                // For example, "50" over a cell holding 4 gives "12.5", written with the current
                // culture.
                return (numeratorDec / denominatorDec).ToString();
            }
            catch (Exception e)
            {
                SdlDB.WriteLog("numerator - " + numerator, SdlDB.LogType.Error);
                SdlDB.WriteLog("denominator - " + denominator, SdlDB.LogType.Error);
                SdlDB.WriteLog("numeratorDec - " + numeratorDec, SdlDB.LogType.Error);
                SdlDB.WriteLog("denominatorDec - " + denominatorDec, SdlDB.LogType.Error);
                // Double division does not throw on 0; it gives Infinity or NaN, so this log line
                // cannot fail on the values logged above.
                SdlDB.WriteLog((numeratorDec / denominatorDec).ToString(), SdlDB.LogType.Error);
                SdlDB.WriteLog(e, SdlDB.LogType.Error);

                return "0";
            }
        }
        /// <summary>
        /// Both arguments are cell addresses. The same rules for 0 and below apply as in
        /// getDivideStringMonth.
        /// </summary>
        public string getDivideString(string numerator, string denominator)
        {
            double denominatorDec = 0;
            double numeratorDec = 0;
            try
            {
                denominatorDec = System.Convert.ToDouble(mWorkSheet.Cell(denominator).Value);
                // Here the numerator is read from a cell too, such as "B5", instead of being
                // passed as a number.
                numeratorDec = System.Convert.ToDouble(mWorkSheet.Cell(numerator).Value);
                if (denominatorDec <= 0) { denominatorDec = 1; }
                if (numeratorDec <= 0) { return "0"; }
                return (numeratorDec / denominatorDec).ToString();
            }
            catch (Exception e)
            {
                SdlDB.WriteLog("numerator - " + numerator, SdlDB.LogType.Error);
                SdlDB.WriteLog("denominator - " + denominator, SdlDB.LogType.Error);
                SdlDB.WriteLog("numeratorDec - " + numeratorDec, SdlDB.LogType.Error);
                SdlDB.WriteLog("denominatorDec - " + denominatorDec, SdlDB.LogType.Error);
                SdlDB.WriteLog((numeratorDec / denominatorDec).ToString(), SdlDB.LogType.Error);
                SdlDB.WriteLog(e, SdlDB.LogType.Error);

                return "0";
            }
        }

        /// <summary>
        /// Adds one outline level to the rows from pRow1 to pRow2. With the summary location set to
        /// the top in addSheet, the row above the group acts as its summary.
        /// </summary>
        public void group(int pRow1, int pRow2)
        {
            if (pRow1 > 0 && pRow2 > 0)
            {
                mWorkSheet.Rows(pRow1, pRow2).Group();
            }
        }

        /// <summary>
        /// Collapses the grouped rows on the current sheet, leaving their summary rows visible.
        /// </summary>
        public void collapseRows()
        {
            mWorkSheet.CollapseRows();
        }

        /// <summary>
        /// Draws medium borders in pColor. Each single side is also set on every cell of the range,
        /// so Top on a three-row range draws a line above each of the three rows. setBorderOutside
        /// draws only the range's outer edge.
        /// </summary>
        public void setBorders(int pRow1, int pCol1, int pRow2, int pCol2, System.Drawing.Color pColor, BorderSide pSide = BorderSide.All)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                IXLRange lRange = mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2);
                switch (pSide)
                {
                    case BorderSide.All:
                        // All four edges of every cell in the range get medium borders, not just
                        // the outside of the range.
                        lRange.Style.Border.RightBorder = lRange.Style.Border.BottomBorder = lRange.Style.Border.LeftBorder = lRange.Style.Border.TopBorder = XLBorderStyleValues.Medium;
                        lRange.Style.Border.RightBorderColor = lRange.Style.Border.BottomBorderColor = lRange.Style.Border.LeftBorderColor = lRange.Style.Border.TopBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Top:
                        lRange.Style.Border.TopBorder = XLBorderStyleValues.Medium;
                        lRange.Style.Border.TopBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Bottom:
                        lRange.Style.Border.BottomBorder = XLBorderStyleValues.Medium;
                        lRange.Style.Border.BottomBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Left:
                        lRange.Style.Border.LeftBorder = XLBorderStyleValues.Medium;
                        lRange.Style.Border.LeftBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Right:
                        lRange.Style.Border.RightBorder = XLBorderStyleValues.Medium;
                        lRange.Style.Border.RightBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                }
            }
        }

        /// <summary>
        /// Same as setBorders, but with thin lines.
        /// </summary>
        public void setBordersThin(int pRow1, int pCol1, int pRow2, int pCol2, System.Drawing.Color pColor, BorderSide pSide = BorderSide.All)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                IXLRange lRange = mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2);
                switch (pSide)
                {
                    case BorderSide.All:
                        lRange.Style.Border.RightBorder = lRange.Style.Border.BottomBorder = lRange.Style.Border.LeftBorder = lRange.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        lRange.Style.Border.RightBorderColor = lRange.Style.Border.BottomBorderColor = lRange.Style.Border.LeftBorderColor = lRange.Style.Border.TopBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Top:
                        lRange.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        lRange.Style.Border.TopBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Bottom:
                        lRange.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        lRange.Style.Border.BottomBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Left:
                        lRange.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        lRange.Style.Border.LeftBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                    case BorderSide.Right:
                        lRange.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        lRange.Style.Border.RightBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                        break;
                }
            }
        }
        /// <summary>
        /// Sets thin left and right edges on each cell, so every column boundary in the range shows
        /// a line.
        /// </summary>
        public void setBorderVerticalThin(int pRow1, int pCol1, int pRow2, int pCol2, System.Drawing.Color pColor)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                IXLRange lRange = mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2);
                lRange.Style.Border.LeftBorder = lRange.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                lRange.Style.Border.LeftBorderColor = lRange.Style.Border.RightBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
                // Only vertical lines remain: the top, bottom and inside borders are cleared.
                lRange.Style.Border.TopBorder = lRange.Style.Border.BottomBorder = lRange.Style.Border.InsideBorder = XLBorderStyleValues.None;

            }
        }
        /// <summary>
        /// Draws a medium frame around the whole range. Cells inside keep their own borders.
        /// </summary>
        public void setBorderOutside(int pRow1, int pCol1, int pRow2, int pCol2, System.Drawing.Color pColor)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                IXLRange lRange = mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2);
                // Only the edges of the whole range are drawn, with no inner lines.
                lRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                lRange.Style.Border.OutsideBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }
        /// <summary>
        /// The thin version of setBorderOutside.
        /// </summary>
        public void setBorderOutsideThin(int pRow1, int pCol1, int pRow2, int pCol2, System.Drawing.Color pColor)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                IXLRange lRange = mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2);
                lRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                lRange.Style.Border.OutsideBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }
        /// <summary>
        /// Frames one cell with a medium border.
        /// </summary>
        public void setCellBorders(int pRow, int pCol, System.Drawing.Color pColor)
        {
            if (pRow > 0 && pCol > 0)
            {
                IXLCell lCell = mWorkSheet.Cell(pRow, pCol);
                lCell.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                lCell.Style.Border.OutsideBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }

        public void setCellFontBold(int pRow, int pCol)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).Style.Font.Bold = true;
            }
        }

        public void setCellWrapText(int pRow, int pCol)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).Style.Alignment.WrapText = true;
            }
        }

        public void setCellBordersThin(int pRow, int pCol, System.Drawing.Color pColor)
        {
            if (pRow > 0 && pCol > 0)
            {
                IXLCell lCell = mWorkSheet.Cell(pRow, pCol);
                lCell.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                lCell.Style.Border.OutsideBorderColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }

        /// <summary>
        /// Unlike FitToPage, any error here is dropped without a log.
        /// </summary>
        public void setPageOrientation(bool pIsLandscape)
        {
            try
            {
                if (pIsLandscape)
                {
                    mWorkSheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
                }
                else
                {
                    mWorkSheet.PageSetup.PageOrientation = XLPageOrientation.Portrait;
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets A4 and one page wide. Errors are dropped without a log.
        /// </summary>
        public void FitToPagesWide()
        {
            try
            {
                mWorkSheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
                // The width is fixed to one page, and the current number of pages tall is kept.
                mWorkSheet.PageSetup.FitToPages(1, mWorkSheet.PageSetup.PagesTall);
            }
            catch (Exception) { }
        }

        #region imports


        /// <summary>
        /// Turns a DataTable item into text for the imports. Null gives an empty string, and so
        /// does DBNull, whose ToString is empty, so an item that import never filled reads as
        /// blank.
        /// </summary>
        private string getValue(object pObject)
        {
            if (pObject != null)
            {
                return pObject.ToString();
            }
            return "";
        }

        /// <summary>
        /// Dates of the form dd/MM/yyyy or dd-MM-yyyy are split by position: characters 0-1 are the
        /// day, 3-4 the month and 6-9 the year, whatever the machine's culture. Any other text goes
        /// to DateTime.Parse. A string shorter than three characters throws here.
        /// </summary>
        private System.DateTime getDateValue(object pObject)
        {
            // Null gives DateTime.MinValue.
            if (pObject == null) { return System.DateTime.MinValue; }
            string lDateStr = pObject.ToString();
            //Is date string
            if (lDateStr.Substring(2, 1) == "/" || lDateStr.Substring(2, 1) == "-")
            {
                // Convert.ToInt32 throws if these characters are not digits, and new DateTime
                // throws if the day or month is out of range, such as a month of 13.
                int lDay = System.Convert.ToInt32(lDateStr.Substring(0, 2));
                int lMonth = System.Convert.ToInt32(lDateStr.Substring(3, 2));
                int lYear = System.Convert.ToInt32(lDateStr.Substring(6, 4));
                return new System.DateTime(lYear, lMonth, lDay);
            }
            else
            {
                // DateTime.Parse reads the text with the current culture, so here the order of day
                // and month depends on the machine.
                return System.DateTime.Parse(lDateStr);
            }
        }
        #endregion
        /// <summary>
        /// Adds a sheet and makes it current, so setters act on it until another sheet is chosen.
        /// ClosedXML refuses a name already used in the workbook. Two names that become equal after
        /// doReplace cuts them to 31 characters also clash.
        /// </summary>
        public void addSheet(string pName)
        {
            // An empty name gets the next sheet number. With two sheets, the name is "Sheet3".
            if (string.IsNullOrEmpty(pName))
            {
                pName = "Sheet" + (mWorkBook.Worksheets.Count + 1).ToString();
            }
            mWorkSheet = mWorkBook.Worksheets.Add(doReplace(pName));
            // Summary rows of grouped outlines sit above their detail rows. group() and
            // collapseRows() depend on this.
            mWorkSheet.Outline.SummaryVLocation = XLOutlineSummaryVLocation.Top;
        }

        /// <summary>
        /// Accepts column letters, for example "C" for column 3, and then works as the numeric
        /// overload.
        /// </summary>
        public void setCellValue(int pRow, string pColName, object value)
        {
            setCellValue(pRow, getColNum(pColName), value);
        }

        public void setCellValue(int pRow, int pCol, object value)
        {
            // Coordinates of 0 or less are ignored without a message and do not move the extents.
            if (pRow <= 0 || pCol <= 0) { return; }
            if (pCol > this.mLastCol) { this.mLastCol = pCol; }
            if (pRow > this.mLastRow) { this.mLastRow = pRow; }
            // The cell is reached through its A1 name. For example, row 2 and column 28 give
            // "AB2".
            mWorkSheet.Cell(getCellName(pRow, pCol)).Value = value;
        }

        /// <summary>
        /// The rows below pRow move down. LastRow is not updated.
        /// </summary>
        public void InsertRowsBelow(int pRow, int pNumRows = 1)
        {
            mWorkSheet.Row(pRow).InsertRowsBelow(pNumRows);
        }

        /// <summary>
        /// The rows from pRow down move down. LastRow is not updated.
        /// </summary>
        public void InsertRowsAbove(int pRow, int pNumRows = 1)
        {
            mWorkSheet.Row(pRow).InsertRowsAbove(pNumRows);
        }

        /// <summary>
        /// Converts a 1-based column number to letters, base 26 with no zero digit. For example, 1
        /// gives "A", 26 gives "Z", 27 gives "AA" and 28 gives "AB". For a row or column of 0 or
        /// less, the result is just the row number with no letters.
        /// </summary>
        public string getCellName(int pRow, int pCol)
        {
            string ret = string.Empty;
            if (pRow > 0 && pCol > 0)
            {
                int lCol = pCol;
                while (0 < lCol)
                {
                    // Subtracting 1 maps the range 1..26 to 0..25, so 'A' (65) stands for 1 and
                    // 'Z' stands for 26. Removing lLetter before dividing carries the value to the
                    // next letter: 28 gives 'B', then 27 / 26 = 1 gives 'A'.
                    int lLetter = (lCol - 1) % 26;
                    ret = System.Convert.ToChar(65 + lLetter).ToString() + ret;
                    lCol = (lCol - lLetter) / 26;
                }
            }
            // The row number is appended after the letters, so row 3 and column 28 give "AB3".
            return ret + pRow.ToString();
        }
        /// <summary>
        /// The name is cleaned and cut by doReplace, as in addSheet.
        /// </summary>
        public void setActiveSheetName(string pName)
        { mWorkSheet.Name = doReplace(pName); }

        public string getActiveSheetName()
        { return mWorkSheet.Name; }

        /// <summary>
        /// Sheets are numbered from 1 in workbook order. The chosen sheet becomes the target of
        /// every setter.
        /// </summary>
        public void setActiveSheet(int pNum)
        { mWorkSheet = mWorkBook.Worksheet(pNum); }

        /// <summary>
        /// Excel sheet names may not contain : \ / ? * [ ] and are limited to 31 characters. Those
        /// characters are removed or replaced, and the name is cut to fit.
        /// </summary>
        private string doReplace(string pStr)
        {
            string lStr = pStr;
            lStr = lStr.Replace(":", "");
            lStr = lStr.Replace(@"\", "-");
            lStr = lStr.Replace("/", "-");
            lStr = lStr.Replace("?", "");
            lStr = lStr.Replace("*", "");
            lStr = lStr.Replace("[", "(");
            lStr = lStr.Replace("]", ")");
            // For example, "Sales: North/South [Q1]?" becomes "Sales North-South (Q1)". Trimming
            // again after the cut removes a space left at the end by the 31-character limit.
            lStr = lStr.Trim();
            if (lStr.Length > 31)
            {
                lStr = lStr.Substring(0, 31);
            }
            return lStr.Trim();
        }

        /// <summary>
        /// Styles the whole row, including cells not yet written.
        /// </summary>
        public void setRowFontBold(int pRow)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Style.Font.Bold = true;
            }
        }

        /// <summary>
        /// The int overload forwards to the double overload.
        /// </summary>
        public void setColWidth(int pCol, int pWidth)
        {
            setColWidth(pCol, (double)pWidth);
        }

        public void setColWidth(int pCol, double pWidth)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Width = pWidth;
            }
        }

        /// <summary>
        /// Uses the active venue's currency symbol.
        /// </summary>
        public string getCurrencyFormat()
        { return getCurrencyFormat(SdlCache.ActiveVenueCurrencySymbol); }

        public string getCurrencyFormat(string pCurrencySymbol)
        {
            string lCurrencySymbol = "";
            string lValueStr;

            // This venue ID gets a plain number without group separators, and the symbol without
            // brackets.
            if (SdlCache.ActiveVenueID == 15964)
            {
                if (!string.IsNullOrEmpty(pCurrencySymbol))
                { lCurrencySymbol = pCurrencySymbol; }
                lValueStr = "0.00";
            }
            else
            {
                // Format sections are positive;negative. With "$", this gives "[$$] # ### ###
                // ##0.00;[$$] -# ### ### ##0.00", and 3456767900 shows as "$ 3 456 767 900.00".
                if (!string.IsNullOrEmpty(pCurrencySymbol)) { lCurrencySymbol = "[$" + pCurrencySymbol + "] "; }
                lValueStr = "# ### ### ##0.00"; //this will display 3 456 767 900.00
            }
            // Both sections use the same symbol and digits, with "-" before negative values. With
            // an empty symbol, the result is "# ### ### ##0.00;-# ### ### ##0.00".
            return lCurrencySymbol + lValueStr + ";" + lCurrencySymbol + "-" + lValueStr;
        }

        public string getCurrencyFormatCommaNoDecimals()
        {
            // Works like getCurrencyFormat without a symbol or decimals. 1234567 shows as "1 234
            // 567", or as "1234567" for the venue ID tested in getCurrencyFormat.
            string lValueStr = SdlCache.ActiveVenueID == 15964 ? "0" : "# ### ### ##0";
            return lValueStr + ";-" + lValueStr;
        }

        /// <summary>
        /// Sets one cell's font size over the workbook default of 8.
        /// </summary>
        public void setCellFontSize(int pRow, int pCol, int pFontSize)
        {
            if (pRow > 0 && pCol > 0)
            {
                mWorkSheet.Cell(pRow, pCol).Style.Font.FontSize = pFontSize;
            }
        }

        public void setRowFontSize(int pRow, int pFontSize)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Style.Font.FontSize = pFontSize;
            }
        }

        public void setColFontSize(int pCol, int pFontSize)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Style.Font.FontSize = pFontSize;
            }
        }

        public void setColFontBold(int pCol)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Style.Font.Bold = true;
            }
        }

        public void setRowFontUnderline(int pRow)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Style.Font.Underline = XLFontUnderlineValues.Single;
            }
        }

        public void setRowWrapText(int pRow)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Style.Alignment.WrapText = true;
            }
        }

        public void setColFontUnderline(int pCol)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Style.Font.Underline = XLFontUnderlineValues.Single;
            }
        }

        public void setRowFontColor(int pRow, System.Drawing.Color pColor)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Style.Font.FontColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }

        public void setColFontColor(int pCol, System.Drawing.Color pColor)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Style.Font.FontColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }

        /// <summary>
        /// Forwards to the double overload. Heights are in points.
        /// </summary>
        public void setRowHeight(int pRow, int pHeight)
        {
            setRowHeight(pRow, (double)pHeight);
        }

        public void setRowHeight(int pRow, double pHeight)
        {
            if (pRow > 0)
            {
                mWorkSheet.Row(pRow).Height = pHeight;
            }
        }

        /// <summary>
        /// Sizes every row and column of the current sheet to fit its contents.
        /// </summary>
        public void adjustToContents()
        {
            mWorkSheet.Rows().AdjustToContents();
            mWorkSheet.Columns().AdjustToContents();
        }


        public void adjustRangeRowToContents(int firstRow, int lastRow)
        {
            // Unlike the other row helpers, this accepts 0.
            if (firstRow >= 0 && lastRow >= 0)
            { mWorkSheet.Rows(firstRow, lastRow).AdjustToContents(); }
        }

        /// <summary>
        /// Sets the width to 0 instead of calling Hide, as setColHidden does. Either way the column
        /// is not shown.
        /// </summary>
        public void setColWidthHidden(int pCol)
        {
            setColWidth(pCol, 0);
        }

        public void setColHidden(int pCol)
        {
            if (pCol > 0)
            {
                mWorkSheet.Column(pCol).Hide();
            }
        }
        public void setCellColor(int pRow, int pCol, System.Drawing.Color pColor)
        {//to try make e excel process to open and then close it causes an exception, so I added this check to see if the row has some value set (else no colour exists to check)
            // Only a cell whose current fill matches this value is recoloured. A cell coloured
            // earlier keeps its colour.
            Int32 lArgb = mWorkSheet.Cell(pRow, pCol).Style.Fill.BackgroundColor.Color.ToArgb();
            if (lArgb == 16777215)
            {
                mWorkSheet.Cell(pRow, pCol).Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
            }
        }

        public void setCellFontColor(int pRow, int pCol, System.Drawing.Color pColor)
        {
            // Alpha is passed as 0 here, unlike the other colour setters, which keep the colour's
            // own alpha.
            mWorkSheet.Cell(pRow, pCol).Style.Font.FontColor = XLColor.FromArgb(0, pColor.R, pColor.G, pColor.B);
        }

        public void mergeAndCenter(int pRow1, int pCol1, int pRow2, int pCol2)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                // The alignment is set on the top-left cell, because that cell's style is what the
                // merged area shows.
                mWorkSheet.Cell(pRow1, pCol1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                mWorkSheet.Cell(pRow1, pCol1).Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2).Merge();
            }
        }

        public void setRowColor(int pRow, System.Drawing.Color pColor)
        {
            mWorkSheet.Row(pRow).Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
        }

        /// <summary>
        /// Colours columns pColStart to pColEnd of one row.
        /// </summary>
        public void setRangeRowColor(int pRow, int pColStart, int pColEnd, System.Drawing.Color pColor)
        {
            IXLRange lRange = mWorkSheet.Range(pRow, pColStart, pRow, pColEnd);
            lRange.Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
        }

        /// <summary>
        /// Colours rows pRowStart to pRowEnd of one column.
        /// </summary>
        public void setRangeColColor(int pCol, int pRowStart, int pRowEnd, System.Drawing.Color pColor)
        {
            IXLRange lRange = mWorkSheet.Range(pRowStart, pCol, pRowEnd, pCol);
            lRange.Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
        }

        public void setColColor(int pCol, System.Drawing.Color pColor)
        {
            mWorkSheet.Column(pCol).Style.Fill.BackgroundColor = XLColor.FromArgb(pColor.A, pColor.R, pColor.G, pColor.B);
        }

        /// <summary>
        /// Each of the three HorizontalAlignment values maps to the ClosedXML value of the same
        /// name.
        /// </summary>
        public void setColAlignment(int pCol, System.Windows.Forms.HorizontalAlignment pAlign)
        {
            IXLColumn lCol = mWorkSheet.Column(pCol);
            if (pAlign == System.Windows.Forms.HorizontalAlignment.Left)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Right)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Center)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }

        /// <summary>
        /// Each of the three VerticalAlignment values maps to the ClosedXML value of the same name.
        /// </summary>
        public void setColAlignmentVertical(int pCol, System.Windows.Forms.VisualStyles.VerticalAlignment pAlign)
        {
            IXLColumn lCol = mWorkSheet.Column(pCol);
            if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Center)
            {
                lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            }
            else if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Top)
            {
                lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
            }
            else if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom)
            {
                lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
            }
        }

        /// <summary>
        /// Splits one ContentAlignment into a horizontal and a vertical part, so MiddleRight, for
        /// example, gives right and centre. A value outside the nine named ones matches no branch
        /// and changes nothing.
        /// </summary>
        public void setColContentAlignment(int pCol, System.Drawing.ContentAlignment pAlign)
        {
            IXLColumn lCol = mWorkSheet.Column(pCol);
            if (pAlign == System.Drawing.ContentAlignment.BottomLeft || pAlign == System.Drawing.ContentAlignment.MiddleLeft || pAlign == System.Drawing.ContentAlignment.TopLeft)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                if (pAlign == System.Drawing.ContentAlignment.BottomLeft)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleLeft)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopLeft)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (pAlign == System.Drawing.ContentAlignment.BottomRight || pAlign == System.Drawing.ContentAlignment.MiddleRight || pAlign == System.Drawing.ContentAlignment.TopRight)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                if (pAlign == System.Drawing.ContentAlignment.BottomRight)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleRight)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopRight)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (
                    pAlign == System.Drawing.ContentAlignment.BottomCenter
                    || pAlign == System.Drawing.ContentAlignment.MiddleCenter
                    || pAlign == System.Drawing.ContentAlignment.TopCenter
                )
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                if (pAlign == System.Drawing.ContentAlignment.BottomCenter)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleCenter)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopCenter)
                {
                    lCol.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
        }

        /// <summary>
        /// Does the same split as setColContentAlignment for a whole row.
        /// </summary>
        public void setRowContentAlignment(int pRow, System.Drawing.ContentAlignment pAlign)
        {
            IXLRow lRow = mWorkSheet.Row(pRow);
            if (pAlign == System.Drawing.ContentAlignment.BottomLeft || pAlign == System.Drawing.ContentAlignment.MiddleLeft || pAlign == System.Drawing.ContentAlignment.TopLeft)
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                if (pAlign == System.Drawing.ContentAlignment.BottomLeft)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleLeft)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopLeft)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (pAlign == System.Drawing.ContentAlignment.BottomRight || pAlign == System.Drawing.ContentAlignment.MiddleRight || pAlign == System.Drawing.ContentAlignment.TopRight)
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                if (pAlign == System.Drawing.ContentAlignment.BottomRight)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleRight)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopRight)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (
                    pAlign == System.Drawing.ContentAlignment.BottomCenter
                    || pAlign == System.Drawing.ContentAlignment.MiddleCenter
                    || pAlign == System.Drawing.ContentAlignment.TopCenter
                )
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                if (pAlign == System.Drawing.ContentAlignment.BottomCenter)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleCenter)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopCenter)
                {
                    lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
        }

        public void setRowAlignmentVertical(int pRow, System.Windows.Forms.VisualStyles.VerticalAlignment pAlign)
        {
            IXLRow lRow = mWorkSheet.Row(pRow);
            if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Top)
            {
                lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
            }
            else if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom)
            {
                lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
            }
            else if (pAlign == System.Windows.Forms.VisualStyles.VerticalAlignment.Center)
            {
                lRow.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            }
        }

        public void setRowAlignment(int pRow, System.Windows.Forms.HorizontalAlignment pAlign)
        {
            IXLRow lRow = mWorkSheet.Row(pRow);
            if (pAlign == System.Windows.Forms.HorizontalAlignment.Left)
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Right)
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Center)
            {
                lRow.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }

        public void setCellAlignment(int pRow, int pCol, System.Windows.Forms.HorizontalAlignment pAlign)
        {
            IXLCell lCell = mWorkSheet.Cell(pRow, pCol);
            if (pAlign == System.Windows.Forms.HorizontalAlignment.Left)
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Right)
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }
            else if (pAlign == System.Windows.Forms.HorizontalAlignment.Center)
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }

        /// <summary>
        /// Applies the same split to the sheet's own style, the default for all its cells.
        /// </summary>
        public void setAllContentAlignment(System.Drawing.ContentAlignment pAlign)
        {
            if (pAlign == System.Drawing.ContentAlignment.BottomLeft || pAlign == System.Drawing.ContentAlignment.MiddleLeft || pAlign == System.Drawing.ContentAlignment.TopLeft)
            {
                mWorkSheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                if (pAlign == System.Drawing.ContentAlignment.BottomLeft)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleLeft)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopLeft)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (pAlign == System.Drawing.ContentAlignment.BottomRight || pAlign == System.Drawing.ContentAlignment.MiddleRight || pAlign == System.Drawing.ContentAlignment.TopRight)
            {
                mWorkSheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                if (pAlign == System.Drawing.ContentAlignment.BottomRight)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleRight)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopRight)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (
                    pAlign == System.Drawing.ContentAlignment.BottomCenter
                    || pAlign == System.Drawing.ContentAlignment.MiddleCenter
                    || pAlign == System.Drawing.ContentAlignment.TopCenter
                )
            {
                mWorkSheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                if (pAlign == System.Drawing.ContentAlignment.BottomCenter)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleCenter)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopCenter)
                {
                    mWorkSheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
        }

        /// <summary>
        /// Applies the same split to one cell.
        /// </summary>
        public void setCellContentAlignment(int pRow, int pCol, System.Drawing.ContentAlignment pAlign)
        {
            IXLCell lCell = mWorkSheet.Cell(pRow, pCol);
            if (pAlign == System.Drawing.ContentAlignment.BottomLeft || pAlign == System.Drawing.ContentAlignment.MiddleLeft || pAlign == System.Drawing.ContentAlignment.TopLeft)
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                if (pAlign == System.Drawing.ContentAlignment.BottomLeft)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleLeft)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopLeft)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (pAlign == System.Drawing.ContentAlignment.BottomRight || pAlign == System.Drawing.ContentAlignment.MiddleRight || pAlign == System.Drawing.ContentAlignment.TopRight)
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                if (pAlign == System.Drawing.ContentAlignment.BottomRight)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleRight)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopRight)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
            else if (
                    pAlign == System.Drawing.ContentAlignment.BottomCenter
                    || pAlign == System.Drawing.ContentAlignment.MiddleCenter
                    || pAlign == System.Drawing.ContentAlignment.TopCenter
                )
            {
                lCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                if (pAlign == System.Drawing.ContentAlignment.BottomCenter)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom;
                }
                else if (pAlign == System.Drawing.ContentAlignment.MiddleCenter)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                }
                else if (pAlign == System.Drawing.ContentAlignment.TopCenter)
                {
                    lCell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
                }
            }
        }

        public void setCellFormat(int pRow, int pCol, string pFormat)
        {
            // "@" is turned into General here. Use setCellFormatText to format as text.
            mWorkSheet.Cell(pRow, pCol).Style.NumberFormat.Format = pFormat == "@" ? "General" : pFormat;
        }

        public void setCellFormatText(int pRow, int pCol)
        {
            mWorkSheet.Cell(pRow, pCol).Style.NumberFormat.Format = "@";
        }

        /// <summary>
        /// As in setCellFormat, "@" becomes General. setRowFormatText gives a row the text format.
        /// </summary>
        public void setRowFormat(int pRow, string pFormat)
        {
            mWorkSheet.Row(pRow).Style.NumberFormat.Format = pFormat == "@" ? "General" : pFormat;
        }

        public void setRowFormatText(int pRow)
        {
            mWorkSheet.Row(pRow).Style.NumberFormat.Format = "@";
        }

        /// <summary>
        /// As in setCellFormat, "@" becomes General for the whole column.
        /// </summary>
        public void setColFormat(int pCol, string pFormat)
        {
            mWorkSheet.Column(pCol).Style.NumberFormat.Format = pFormat == "@" ? "General" : pFormat;
        }
        /// <summary>
        /// The columns to the right move left. LastCol is not updated.
        /// </summary>
        public void DeleteCol(int pCol)
        {
            mWorkSheet.Column(pCol).Delete();
        }

        /// <summary>
        /// The rows below move up. LastRow is not updated.
        /// </summary>
        public void DeleteRow(int pRow)
        {
            mWorkSheet.Row(pRow).Delete();
        }

        public void setColFormatText(int pCol)
        {
            mWorkSheet.Column(pCol).Style.NumberFormat.Format = "@";
        }

        public void setColProperties(int pCol, int pWidth, int pFontSize, string pFormat, System.Windows.Forms.HorizontalAlignment pAlignment)
        {//Called by stock and sales RLD servers
            IXLColumn lCol = mWorkSheet.Column(pCol);
            // As in setColFormat, "@" becomes General here.
            lCol.Style.NumberFormat.Format = (pFormat == "@" ? "General" : pFormat);
            lCol.Width = pWidth;
            lCol.Style.Font.FontSize = pFontSize;
            if (pAlignment == System.Windows.Forms.HorizontalAlignment.Left)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            }
            else if (pAlignment == System.Windows.Forms.HorizontalAlignment.Right)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }
            else if (pAlignment == System.Windows.Forms.HorizontalAlignment.Center)
            {
                lCol.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
        }

        /// <summary>
        /// Row 1 holds the venue name and row 3 the description. Row 4 holds the date range, or the
        /// generation time when no dates are given; with dates, the generation time goes to row 5.
        /// The return value is the first row free for data.
        /// </summary>
        public int setHeader(string pDescription = "", string pStartDateStr = "", string pEndDateStr = "")
        {
            //Venue name
            setCellValue(1, 1, SdlCache.ActiveVenueName);
            setRowFontSize(1, 10);
            setRowFontBold(1);

            //Description

            setCellValue(3, 1, string.IsNullOrEmpty(pDescription) ? mWorkSheet.Name : pDescription);
            // Row 3, written just above, shows the sheet name when no description is given. It is
            // sized and bolded like row 1.
            setRowFontSize(3, 10);
            setRowFontBold(3);

            //Date range
            if (!string.IsNullOrEmpty(pStartDateStr) && !string.IsNullOrEmpty(pEndDateStr))
            {
                // An identical start and end date is shown once.
                if (pStartDateStr == pEndDateStr)
                {
                    setRowFontBold(4);
                    setCellValue(4, 1, "Generated for " + pStartDateStr);
                    setCellAlignment(4, 1, HorizontalAlignment.Left);
                }
                else
                {
                    setRowFontBold(4);
                    setCellValue(4, 1, "Generated for " + pStartDateStr + " to " + pEndDateStr);
                    setCellAlignment(4, 1, HorizontalAlignment.Left);
                }
            }
            else if (!string.IsNullOrEmpty(pStartDateStr) && string.IsNullOrEmpty(pEndDateStr))
            {
                // A start date with no end date is shown in the same way as a single-day report.
                setRowFontBold(4);
                setCellValue(4, 1, "Generated for " + pStartDateStr);
                setCellAlignment(4, 1, HorizontalAlignment.Left);
            }

            // The generation time goes to row 4 only when both dates are empty. With only an end
            // date, no date branch above runs, row 4 stays empty and the time goes to row 5.
            if (string.IsNullOrEmpty(pStartDateStr) && string.IsNullOrEmpty(pEndDateStr))
            {
                setRowFontBold(4);
                // The time uses a fixed pattern, day first, with two spaces before the time,
                // whatever the machine's culture.
                setCellValue(4, 1, "Generated on " + DateTime.Now.ToString("dd/MM/yyyy  HH:mm:ss"));
                setCellAlignment(4, 1, HorizontalAlignment.Left);
            }
            else
            {
                setRowFontBold(5);
                setCellValue(5, 1, "Generated on " + DateTime.Now.ToString("dd/MM/yyyy  HH:mm:ss"));
                setCellAlignment(5, 1, HorizontalAlignment.Left);
            }

            // Row 6 is returned in every case, so data starts at row 6 even when row 5 is empty.
            return 6;//lRow

        }

        /// <summary>
        /// Adds the text to the cell's comment. Calling it again on the same cell adds more text to
        /// that comment.
        /// </summary>
        public void addComments(int pRow, int pCol, string pComments)
        {
            mWorkSheet.Cell(pRow, pCol).Comment.AddText(pComments);
        }

        /// <summary>
        /// This is the inverse of getCellName. Letters are read in base 26 with A = 1: "AB" gives 1
        /// × 26 + 2 = 28. Lower case is accepted, and any other character gives a meaningless
        /// number.
        /// </summary>
        public int getColNum(string pColumnName)
        {

            if (string.IsNullOrEmpty(pColumnName))
            {
                // Null and empty names are refused with ArgumentNullException instead of giving 0.
                throw new ArgumentNullException("pColumnName");
            }
            int digits = 0;
            pColumnName = pColumnName.ToUpperInvariant();
            for (int iChar = 0; iChar < pColumnName.Length; iChar++)
            {
                digits *= 26;
                // The sum is not checked for overflow. A name of eight or more letters goes beyond
                // int's range and wraps, since C# arithmetic is unchecked by default.
                digits += (pColumnName[iChar] - 'A' + 1);
            }
            return digits;
        }
    }
}
