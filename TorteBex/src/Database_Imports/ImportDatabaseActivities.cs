/*
 * Turns uploaded Excel workbooks into stored records: guests with optional reservations, company
 * accounts, products with their categories and rates, and general-ledger code mappings. Each
 * import loads the first worksheet with ClosedXML into the shared static workbook fields. It then
 * copies a fixed-width cell range into an all-text DataTable through import, disposes the
 * workbook, and walks the table from index 1 so the header row is skipped. Cells are read by
 * position through getValue, so the column order in the sheet is what the code depends on. Each
 * row runs in its own try block and is logged on failure, and lookups go through SdlCache lists,
 * some of which are reloaded after inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ClosedXML.Excel;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.SdlAttachment;
using BelraBex.Enums;
using BelraBex.Structs;

namespace TorteBex.Database_Imports
{
    /// <summary>
    /// Every member is static, so callers never create an instance, and the only state is the
    /// workbook, worksheet and product-list fields. There are three public entry points:
    /// PostImportedFile, which dispatches contacts and companies, ImportProducts and ImportGLCodes.
    /// Each of them reads the posted bytes itself.
    /// </summary>
    public class ImportDatabaseActivities
    {
        #region Constants and Variables
        #endregion
        #region Properties
        #endregion
        #region Constructors

        static ImportDatabaseActivities() { }
        #endregion
        #region Events
        #endregion
        #region Hidden Methods and Properties
        /// <summary>
        /// Workbook state is shared static, so concurrent imports would overwrite each other.
        /// </summary>
        private static XLWorkbook mWorkBook;
        /// <summary>
        /// Holds the first worksheet of whichever workbook was loaded last. Each import assigns it
        /// right after creating mWorkBook and reads it only before that workbook is disposed, so
        /// its value between calls points into a disposed workbook and is never read again.
        /// </summary>
        private static IXLWorksheet mWorkSheet;
        /// <summary>
        /// Private, and used only by ImportProducts. The struct carries two lists: products created
        /// by the latest product import, and rows whose product name already existed.
        /// </summary>
        private static ImportedProductsStruct mProductList;

        /// <summary>
        /// Only .xlsx and .xls names are imported, and other types return false. Each import logs
        /// errors per row, but an exception that reaches this level is logged and then rethrown.
        /// </summary>
        public static bool PostImportedFile(PostedFile pFile, ImportedDocTypes pImportDocID, int pActiveUserID)
        {
            // Stays false for a file whose name does not end in .xlsx or .xls, and for any
            // document type other than Contact or Company, since neither branch below runs then.
            bool ReturnBool = false;

            try
            {
                // The posted byte array is wrapped in a MemoryStream so ClosedXML can open the
                // workbook from memory, and the stream is passed as-is to whichever import runs.
                Stream FileStream = new MemoryStream(pFile.Data);
                // EndsWith here is case-sensitive, so a name such as "Guests.XLSX" falls through
                // and the method returns false without any log entry.
                if (pFile.FileName.EndsWith(".xlsx") || pFile.FileName.EndsWith(".xls"))
                {
                    // Only these two document types are dispatched from here. Products and GL
                    // codes come in through ImportProducts and ImportGLCodes, which take the same
                    // PostedFile.
                    if (pImportDocID == ImportedDocTypes.Contact)
                        ReturnBool = importContacts(FileStream, pActiveUserID);
                    else if (pImportDocID == ImportedDocTypes.Company)
                        ReturnBool = importCompanies(FileStream, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions that escape the imports reach this catch, for example a null
                // pFile or a null FileName, because errors inside the imports are caught and
                // logged there.
                Utils.WriteLog(ex, Utils.LogType.Error);
                // A bare throw rethrows the same exception with its stack trace intact, so the
                // caller sees a failure that has already been logged once.
                throw;
            }

            // Carries the import's own result, which is true when at least one row was stored.
            return ReturnBool;
        }

        /// <summary>
        /// Imports one guest per sheet row, optionally with a reservation, a booker, an agent, a
        /// reserver, three companions and two payments. Rows are independent, so one failing row is
        /// logged and the next one is tried.
        /// </summary>
        private static bool importContacts(Stream pStream,int pActiveUserID)
        {
            try
            {
                // The workbook goes into the shared static field. Worksheet(1) is the first sheet
                // because ClosedXML indexes start at 1, so any other sheets in the file are
                // ignored.
                mWorkBook = new XLWorkbook(pStream);
                mWorkSheet = mWorkBook.Worksheets.Worksheet(1);

                // The row count comes from the last used row, so trailing blank rows are never
                // read. Blank rows in the middle still are, and they fail the last-name test
                // below.
                int TotalRows = mWorkSheet.LastRowUsed().RowNumber();

                // Columns A to CE are copied, giving indexes 0 to 82: 0–8 guest title, names,
                // three phones, email, country, comment; 9 remarks; 10–14 postal and 15–19 home
                // address; 20–22 arrival, departure, room; 23–26 adults and children; 27–29
                // booker; 30–31 rate name and total; 32–34 agent; 35–40 two payments; 41–46
                // reservation extras; 47–55 reserver; then 56–64, 65–73 and 74–82 for three
                // companions.
                DataTable vTbl = import(mWorkSheet.Range(1, 1, TotalRows, 83));
                mWorkBook.Dispose(); // The table holds the cells, so the workbook is released.

                if (vTbl != null)
                {
                    // Collects one entry per outcome: false for a rejected or failed guest row,
                    // and true for each saved guest and each saved reserver or companion. Only the
                    // presence of a true is used at the end.
                    List<bool> vResults = new List<bool>();
                    // Index 0 is the header row copied by import, so data starts at 1. The log
                    // message adds 1 to give the sheet's own row number, so table index 4 is
                    // reported as row 5, while the total it prints includes the header.
                    for (int i=1; i < vTbl.Rows.Count; i++)
                    {
                        try
                        {
                            // Column 2 holds the last name. It is read here for the check and read
                            // again below when a new contact is filled in.
                            string lastname = getValue(vTbl.Rows[i].ItemArray[2]);

                            // A last name is the one required field for a contact row.
                            if (string.IsNullOrEmpty(lastname))
                            {
                                Utils.WriteLog(new Exception("Could not import contact " + (i + 1) + " of " + vTbl.Rows.Count + " -  No Last name specified"), Utils.LogType.Error);
                                vResults.Add(false);
                                continue;
                            }

                            // An existing guest is matched on first name, last name and email.
                            // When a match is found, none of the sheet's personal or address
                            // fields are applied to it.
                            SdlContact Guest = SdlContact.GuestExists(-1, getValue(vTbl.Rows[i].ItemArray[1]), getValue(vTbl.Rows[i].ItemArray[2]), "", getValue(vTbl.Rows[i].ItemArray[6]));

                            // GuestExists can return null or a contact without a positive ID. Both
                            // mean no match, and only then is a new contact built and filled from
                            // the sheet.
                            if (Guest == null || Guest.ContactID <= 0)
                            {
                                // Built with an ID of -1, the same value this file passes when
                                // creating the reservation, the accounts and the custom rates
                                // before saving them.
                                Guest = new SdlContact(-1);

                                #region Personal Details
                                // title stays empty when column 0 is blank, and the else branch
                                // then applies the venue's default title.
                                string title = "";
                                if(!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[0])))
                                {
                                    title = getValue(vTbl.Rows[i].ItemArray[0]);

                                    // The match is exact and case-sensitive against the active
                                    // titles. If the cache holds "Mr", a cell reading "mr" does
                                    // not match it and is inserted as a new title.
                                    SdlLookupElement TitleLookup = SdlCache.LuLookupTitlesActive.list.Find(T => T.name == title);

                                    if (TitleLookup != null)
                                    {
                                        Guest.TitleID = TitleLookup.ID;
                                    }

                                    if (TitleLookup == null)
                                    {
                                        // An unknown title is inserted with the next sequence
                                        // value, and the cached title list is reloaded.
                                        Guest.TitleID = SdlSequence.GetNextValue("SdlTitles");

                                        // The new ID is put on the guest before the INSERT runs.
                                        // The ID is formatted by Utils.SQLSetIdStr and the name by
                                        // Utils.SQLString, and IsActive is written as true.
                                        string query = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + Utils.SQLSetIdStr(Guest.TitleID) + ", " + Utils.SQLString(title, false) + ", " +
                    DatabaseHandler.SQLBoolean(true) + ")";
                                        // The handler targets the venue's contact database. The
                                        // using block disposes it after the single statement,
                                        // including when continue abandons the row from inside the
                                        // block.
                                        using (var vDatabase = DatabaseHandler.GetDatabaseHandler(SdlCache.ActiveVenue.ContactDatabaseName))
                                        {
                                            vDatabase.CreateCommand(query, null);
                                            vDatabase.SetCommandTimeout(0);
                                            // Only a negative result counts as failure. A
                                            // statement that reports zero affected rows is treated
                                            // as success, and the guest keeps the new title ID.
                                            if (vDatabase.ExecuteNonQuery() < 0)
                                            {
                                                Utils.WriteLog(new Exception("Could not insert title " + title + " of " + vTbl.Rows.Count), Utils.LogType.Error);
                                                vResults.Add(false);
                                                // When the title insert fails, the whole row is
                                                // abandoned before anything is saved.
                                                continue;
                                            }
                                        }
                                        SdlCache.LuLookupTitles = null; // The next row finds the new title.
                                    }
                                }
                                else
                                    Guest.TitleID = SdlCache.ActiveVenue.DefaultTitleID;

                                // Each field below is copied only when its cell is non-blank, so
                                // blank cells leave whatever value the new contact object started
                                // with.
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[1])))
                                    Guest.Firstname = getValue(vTbl.Rows[i].ItemArray[1]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[2])))
                                    Guest.Lastname = getValue(vTbl.Rows[i].ItemArray[2]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[3])))
                                    Guest.TelNumberCell = getValue(vTbl.Rows[i].ItemArray[3]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[4])))
                                    Guest.TelNumberHome = getValue(vTbl.Rows[i].ItemArray[4]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[5])))
                                    Guest.TelNumberWork = getValue(vTbl.Rows[i].ItemArray[5]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[6])))
                                    Guest.EmailAddress = getValue(vTbl.Rows[i].ItemArray[6]);

                                // Column 7 goes through CountryGet and the ID is read straight off
                                // the result. The postal and home blocks below also test that
                                // result for null and for a zero ID.
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[7])))
                                    Guest.CountryID = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[7])).ID;

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[8])))
                                    Guest.Comment = getValue(vTbl.Rows[i].ItemArray[8]);
                                #endregion
                                #region Personal Address Details
                                // boolpostal becomes true only when column 10 names a country that
                                // CountryGet resolves to a non-zero ID. It then decides whether
                                // country name, province, city and code are copied.
                                bool boolpostal = false;
                                // The postal province, city and code are kept only when the postal
                                // country resolves to a known country. The street address is kept
                                // regardless. The home block follows the same rule.
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[10])))
                                {
                                    SdlCountry vCountry = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[10]));
                                    if (vCountry != null && vCountry.ID != 0)
                                    {
                                        Guest.AddressPostalCntryID = vCountry.ID;
                                        boolpostal = true;
                                    }
                                }

                                // A single & is used, so both sides are evaluated. The result is
                                // the same as && here.
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[10])) & boolpostal)
                                    Guest.AddressPostalCntry = getValue(vTbl.Rows[i].ItemArray[10]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[11])) & boolpostal)
                                    Guest.AddressPostalProv = getValue(vTbl.Rows[i].ItemArray[11]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[12])) & boolpostal)
                                    Guest.AddressPostalCity = getValue(vTbl.Rows[i].ItemArray[12]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[13])))
                                    Guest.AddressPostalAddress = getValue(vTbl.Rows[i].ItemArray[13]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[14])) & boolpostal)
                                    Guest.AddressPostalCode = getValue(vTbl.Rows[i].ItemArray[14]);

                                // Columns 15 to 19 hold the home country, province, city, street
                                // address and code, and boolhome gates them exactly as boolpostal
                                // gates the postal block.
                                bool boolhome = false;
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[15])))
                                {
                                    SdlCountry vCountry = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[15]));
                                    if (vCountry != null && vCountry.ID != 0)
                                    {
                                        Guest.AddressHomeCntryID = vCountry.ID;
                                        boolhome = true;
                                    }
                                }

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[15])) & boolhome)
                                    Guest.AddressHomeCntry = getValue(vTbl.Rows[i].ItemArray[15]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[16])) & boolhome)
                                    Guest.AddressHomeProv = getValue(vTbl.Rows[i].ItemArray[16]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[17])) & boolhome)
                                    Guest.AddressHomeCity = getValue(vTbl.Rows[i].ItemArray[17]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[18])))
                                    Guest.AddressHomeAddress = getValue(vTbl.Rows[i].ItemArray[18]);

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[19])) & boolhome)
                                    Guest.AddressHomeCode = getValue(vTbl.Rows[i].ItemArray[19]);
                                #endregion
                            }

                            // The guest counts as imported if Save succeeds or the guest already
                            // had an ID, so existing guests go on to the reservation step.
                            if (Guest.Save(pActiveUserID) || Guest.ContactID > 0)
                            {
                                // The guest's true is recorded before any reservation work, so a
                                // reservation that later fails or is skipped does not undo it.
                                vResults.Add(true);
                                #region Reservation Details
                                // A reservation is only attempted when arrival, departure and room
                                // number are all present.
                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[20])) && !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[21])) && !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[22])))
                                {
                                    // Failures in building or saving the reservation are caught by
                                    // this block, and the loop then moves on to the next sheet
                                    // row.
                                    try
                                    {
                                        // A new reservation with ID -1 is created for each
                                        // qualifying row. Nothing here looks for an existing
                                        // reservation for the guest over the same dates.
                                        SdhReservation res = new SdhReservation(-1);

                                        // Columns 20 and 21 go through getDateValue. A value that
                                        // cannot be read throws inside the reservation try, so the
                                        // guest stays saved and only the reservation is lost.
                                        res.DateArrival = getDateValue(vTbl.Rows[i].ItemArray[20]);
                                        res.DateDeparture = getDateValue(vTbl.Rows[i].ItemArray[21]);
                                        // AgentAsked is set to true for every imported
                                        // reservation, whatever the agent columns contain.
                                        res.AgentAsked = true;
                                         
                                        // Column 9 sits in the guest's block but is used only as
                                        // the reservation's remarks, and only when a reservation
                                        // is actually built.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[9])))
                                        {
                                            res.Remarks = getValue(vTbl.Rows[i].ItemArray[9]);
                                        }

                                        // Departure must fall on a later day than arrival.
                                        // Otherwise the reservation is skipped, but the guest
                                        // stays counted as imported.
                                        if (res.DateDeparture.Date <= res.DateArrival.Date)
                                        {
                                            Utils.WriteLog(new Exception("Could not import contact " + Guest.Firstname + " " + Guest.Lastname + " - Incorrect date format "), Utils.LogType.Error);
                                            continue;
                                        }

                                        // The room number is passed as text, and
                                        // SdhProducts.GetProductID turns it into the product that
                                        // the reservation books.
                                        string roomno = getValue(vTbl.Rows[i].ItemArray[22]);

                                        res.ProductID = SdhProducts.GetProductID(roomno);

                                        // A room that resolves to zero or below is logged with the
                                        // guest name and the room text. continue then moves to the
                                        // next sheet row and leaves the guest saved.
                                        if (res.ProductID <= 0)
                                        {
                                            Utils.WriteLog(new Exception("Could not import reservation for contact : " + Guest.Firstname + " " + Guest.Lastname + "\n could not find room :" + roomno), Utils.LogType.Error);
                                            continue;
                                        }
                                        else
                                        {
                                            // When the room already has reservations over those
                                            // dates, the new one is flagged as temporary storage.
                                            res.IsTempStorage = (SdlCache.ActiveVenue.CountReservationsOnProduct(res.DateArrival, res.DateDeparture, "", "", res.ProductID, res.ReservationID) > 0);
                                        }

                                        // Adults defaults to 1. The child counts stay at their
                                        // defaults when blank. short.Parse throws on anything
                                        // non-numeric, which drops the whole reservation.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[23])))
                                            res.Adults = short.Parse(getValue(vTbl.Rows[i].ItemArray[23]));
                                        else
                                            res.Adults = 1;
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[24])))
                                            res.Child1 = short.Parse(getValue(vTbl.Rows[i].ItemArray[24]));
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[25])))
                                            res.Child2 = short.Parse(getValue(vTbl.Rows[i].ItemArray[25]));
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[26])))
                                            res.Child3 = short.Parse(getValue(vTbl.Rows[i].ItemArray[26]));

                                        #region Booked By
                                        // Columns 27 to 29 describe who booked: an account name
                                        // and the booker's first and last names. A booker is only
                                        // considered when column 27 names an account.
                                        SdlContact BookedByContact = null;
                                        string bookedByFirstname = getValue(vTbl.Rows[i].ItemArray[28]);
                                        string bookedByLastname = getValue(vTbl.Rows[i].ItemArray[29]);
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[27])))
                                        {
                                            // vAcc keeps the struct's default values unless
                                            // CheckIfAccountNameExist reports the name, in which
                                            // case SdlCache.GetAccount fills it in. The mAccountID
                                            // test below then chooses between the existing-account
                                            // path and the new-account path.
                                            Structs.AccountsStruct vAcc = new Structs.AccountsStruct();

                                            // The account is looked up by name. When no account
                                            // exists, or its ID is zero or below, a new type-3
                                            // account is created.
                                            if (SdlAccount.CheckIfAccountNameExist(getValue(vTbl.Rows[i].ItemArray[27]), -1))
                                                vAcc = SdlCache.GetAccount(getValue(vTbl.Rows[i].ItemArray[27]));

                                            if (vAcc.mAccountID > 0)
                                            {
                                                // The booker is looked up by the two names only,
                                                // with empty phone and email, and only when both
                                                // names are present. Otherwise BookedByContact stays
                                                // null.
                                                if (!string.IsNullOrEmpty(bookedByFirstname) && !string.IsNullOrEmpty(bookedByLastname))
                                                    BookedByContact = SdlContact.GuestExists(-1, bookedByFirstname, bookedByLastname, "", "");

                                                // The reservation is linked to the existing account
                                                // before the booker is resolved, so it keeps the
                                                // account even when no booker contact results.
                                                res.OtherAccID = vAcc.mAccountID;

                                                // An existing booker is reused only when it belongs
                                                // to the same account. Otherwise a new contact of
                                                // type 3 is created under that account.
                                                if (BookedByContact != null && BookedByContact.ContactID > 0 && BookedByContact.accountID == vAcc.mAccountID)
                                                {
                                                    res.BookedByContactID = BookedByContact.ContactID;
                                                }
                                                else if(!string.IsNullOrEmpty(bookedByFirstname) && !string.IsNullOrEmpty(bookedByLastname))
                                                {
                                                    // The new booker is saved under the venue's
                                                    // interface user, not pActiveUserID. The same holds
                                                    // for every account, booker and agent contact
                                                    // created for a reservation here.
                                                    BookedByContact = new SdlContact { Firstname = bookedByFirstname, Lastname = bookedByLastname, VenueID = SdlCache.ActiveVenue.VenueID, accountID = vAcc.mAccountID, ContactTypeID = 3 };

                                                    if (BookedByContact.Save(SdlCache.ActiveVenue.InterfaceUserID))
                                                    {
                                                        res.BookedByContactID = BookedByContact.ContactID;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // BookedByContact is still null here, so the new
                                                // account's contact list holds a single null entry.
                                                SdlAccount Acc = new SdlAccount { accountTypeID = 3, name = getValue(vTbl.Rows[i].ItemArray[27]), AccountContacts = new List<SdlContact> { BookedByContact } };
                                                object message;
                                                // The message returned by Save is left unused. When
                                                // Save returns false, OtherAccID stays unset, and
                                                // the booker steps below still run with
                                                // Acc.accountID.
                                                if (Acc.Save(SdlCache.ActiveVenue.InterfaceUserID,out message))
                                                {
                                                    res.OtherAccID = Acc.accountID;
                                                }

                                                if (!string.IsNullOrEmpty(bookedByFirstname) && !string.IsNullOrEmpty(bookedByLastname))
                                                {
                                                    // The match again uses only the two names, so two
                                                    // different people with the same names resolve to
                                                    // the same contact.
                                                    BookedByContact = SdlContact.GuestExists(-1, bookedByFirstname, bookedByLastname, "", "");

                                                    // A new booker is created only when GuestExists
                                                    // returns a non-null contact with no ID. A null
                                                    // result leaves the booker unset.
                                                    if (BookedByContact != null && BookedByContact.ContactID <= 0)
                                                    {
                                                        BookedByContact = new SdlContact { Firstname = bookedByFirstname, Lastname = bookedByLastname, accountID = Acc.accountID, ContactTypeID = 3, VenueID = SdlCache.ActiveVenue.VenueID };
                                                        // BookedByContactID takes whatever ContactID the
                                                        // contact holds after Save, whatever Save returned.
                                                        BookedByContact.Save(SdlCache.ActiveVenue.InterfaceUserID);

                                                        res.BookedByContactID = BookedByContact.ContactID;
                                                    }
                                                }
                                            }
                                        }
                                        #endregion

                                        // The accommodation total is read before the rate name
                                        // because the custom rate below divides it by the number
                                        // of nights.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[31])))
                                        {
                                            // Column 31 is parsed with decimal.Parse in the
                                            // current culture, unlike the payment amounts below,
                                            // which use the invariant culture. Text that does not
                                            // parse throws and drops the reservation, and a total
                                            // of zero or less leaves AccommodationTotal at its
                                            // default.
                                            decimal amount = decimal.Parse(getValue(vTbl.Rows[i].ItemArray[31]));
                                            if (amount > 0)
                                                res.AccommodationTotal = amount;
                                        }

                                        // Column 30 names a rate. A known name selects that rate,
                                        // and an unknown one leads to a custom per-night rate
                                        // derived from the total.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[30])))
                                        {
                                            if (SdhRateNames.NameExists(getValue(vTbl.Rows[i].ItemArray[30])))
                                            {
                                                // NameExists is checked first, so LoadRateByName is
                                                // only called for a name known to exist.
                                                res.RateNameID = SdhRateNames.LoadRateByName(getValue(vTbl.Rows[i].ItemArray[30])).RateNameID;
                                            }
                                            else
                                            {
                                                // Nights are always at least 1 because of the date
                                                // check earlier. For example, a total of 1500 over 3
                                                // nights gives 500 per adult.
                                                int nNights = (int)(res.DateDeparture.Date - res.DateArrival.Date).TotalDays;
                                                // Rate name 1 is paired with the custom rate
                                                // whenever the sheet's rate name is not recognised.
                                                res.RateNameID = 1;

                                                // Adultpp divides the total by the nights computed
                                                // above. If column 31 was blank or not positive, the
                                                // division uses whatever AccommodationTotal the new
                                                // reservation started with.
                                                SdhCustomRate cRate = new SdhCustomRate { RateType = 1, Adultpp = res.AccommodationTotal / nNights, CustomRateID = -1 };

                                                // CustomRateID is set only when the rate saves.
                                                // Otherwise the reservation keeps rate name 1
                                                // without a custom rate.
                                                if (cRate.Save())
                                                {
                                                    res.CustomRateID = cRate.CustomRateID;
                                                }
                                            }
                                        }

                                        #region Agent
                                        // Columns 32 to 34 name an agent account and its contact.
                                        // Unlike the booker path, the account is taken straight
                                        // from SdlCache.GetAccount, with no
                                        // CheckIfAccountNameExist test first.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[32])))
                                        {
                                            var paymentAccount = SdlCache.GetAccount(getValue(vTbl.Rows[i].ItemArray[32]));
                                            // PaymentContact starts as an empty new contact rather
                                            // than null, so the null checks below only matter once
                                            // GuestExists has replaced it.
                                            SdlContact PaymentContact = new SdlContact();

                                            string paymentFirstname = getValue(vTbl.Rows[i].ItemArray[33]);
                                            string paymentLastname = getValue(vTbl.Rows[i].ItemArray[34]);
                                            // A positive mAccountID means the cache already holds
                                            // this agent account. Otherwise the else branch
                                            // creates a new type-3 account named from column 32.
                                            if (paymentAccount.mAccountID > 0)
                                            {
                                                if (!string.IsNullOrEmpty(paymentFirstname) && !string.IsNullOrEmpty(paymentLastname))
                                                    PaymentContact = SdlContact.GuestExists(-1, paymentFirstname, paymentLastname, "", "");

                                                res.AgentID = paymentAccount.mAccountID;

                                                // As with the booker, an existing contact is reused
                                                // only when it belongs to this agent account.
                                                // Otherwise, when both names are given, a new type-3
                                                // contact is created under the account.
                                                if (PaymentContact != null && PaymentContact.ContactID > 0 && PaymentContact.accountID == paymentAccount.mAccountID)
                                                {
                                                    res.PaymentContactID = PaymentContact.ContactID;
                                                }
                                                else if (!string.IsNullOrEmpty(paymentFirstname) && !string.IsNullOrEmpty(paymentLastname))
                                                {
                                                    PaymentContact = new SdlContact { Firstname = paymentFirstname, Lastname = paymentLastname, accountID = paymentAccount.mAccountID, VenueID = SdlCache.ActiveVenue.VenueID, ContactTypeID = 3 };
                                                    // PaymentContactID takes the ContactID the contact
                                                    // has after Save, whatever Save returned.
                                                    PaymentContact.Save(SdlCache.ActiveVenue.InterfaceUserID);
                                                    res.PaymentContactID = PaymentContact.ContactID;
                                                }
                                            }
                                            else
                                            {
                                                SdlAccount Agent = new SdlAccount { accountTypeID = 3, name = getValue(vTbl.Rows[i].ItemArray[32]), AccountContacts = new List<SdlContact>() };
                                                object message;
                                                // Save's result and message are left unused, so
                                                // AgentID is set from accountID whether or not the
                                                // account was stored.
                                                Agent.Save(SdlCache.ActiveVenue.InterfaceUserID,out message);
                                                res.AgentID = Agent.accountID;

                                                if (!string.IsNullOrEmpty(paymentFirstname) && !string.IsNullOrEmpty(paymentLastname))
                                                {
                                                    PaymentContact = SdlContact.GuestExists(-1, paymentFirstname, paymentLastname, "", "");

                                                    // Unlike the booker branch, a null result from
                                                    // GuestExists throws here and drops the reservation.
                                                    if (PaymentContact.ContactID <= 0)
                                                    {
                                                        PaymentContact = new SdlContact { Firstname = paymentFirstname, Lastname = paymentLastname, accountID = Agent.accountID, VenueID = SdlCache.ActiveVenue.VenueID, ContactTypeID = 3 };
                                                        PaymentContact.Save(SdlCache.ActiveVenue.InterfaceUserID);
                                                        res.PaymentContactID = PaymentContact.ContactID;
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                        

                                        // Column 41, the business source, is compared exactly
                                        // against the active cached referrals. A blank cell leaves
                                        // ReferalID untouched.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[41])))
                                        {
                                            string businessSource = getValue(vTbl.Rows[i].ItemArray[41]);

                                            // Business source, market category and text 3 must
                                            // match an active cached entry. Otherwise the ID is
                                            // set to 0.
                                            SdlReferal Referal = SdlCache.Referals.Find(referal => referal.IsActive && referal.Name == businessSource);

                                            if (Referal != null && Referal.ReferalID > 0)
                                            {
                                                res.ReferalID = Referal.ReferalID;
                                            }
                                            else
                                            {
                                                res.ReferalID = 0;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[42])))
                                        {
                                            // Only statuses 0 to 4 are kept, and anything else
                                            // becomes 0. Text that is not numeric throws and drops
                                            // the reservation.
                                            int rStatus = Convert.ToInt32(getValue(vTbl.Rows[i].ItemArray[42]));
                                            switch (rStatus)
                                            {
                                                case 0: res.ReservationStatusID = 0;
                                                    break;
                                                case 1: res.ReservationStatusID = 1;
                                                    break;
                                                case 2: res.ReservationStatusID = 2;
                                                    break;
                                                case 3: res.ReservationStatusID = 3;
                                                    break;
                                                case 4: res.ReservationStatusID = 4;
                                                    break;
                                                default: res.ReservationStatusID = 0;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // A blank status column also gives status 0, the same
                                            // as an out-of-range number.
                                            res.ReservationStatusID = 0;
                                        }

                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[43])))
                                        {
                                            // The active market categories are matched exactly by
                                            // name against column 43. An unmatched name gives 0,
                                            // while a blank cell leaves MarketCatID unchanged.
                                            SdlMarketCategory MarketCategory = SdlCache.MarketCategories.Where(R => R.IsActive).ToList().Find(C => C.Name == getValue(vTbl.Rows[i].ItemArray[43]));

                                            if (MarketCategory != null)
                                            {
                                                res.MarketCatID = MarketCategory.MarketCategoryID;
                                            }
                                            else
                                            {
                                                res.MarketCatID = 0;
                                            }
                                        }

                                        // Columns 44 and 46 are copied straight into UserText1 and
                                        // UserText3. Column 45, between them, is a lookup rather
                                        // than free text.
                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[44])))
                                        {
                                            res.UserText1 = getValue(vTbl.Rows[i].ItemArray[44]);
                                        }

                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[45])))
                                        {
                                            string resText3 = getValue(vTbl.Rows[i].ItemArray[45]);

                                            // Unlike the business source and market category, this
                                            // match trims both the cached name and the cell, so
                                            // surrounding spaces do not block a match.
                                            SdlReservationTextThree ResTextThree = SdlCache.ReservationText3s.Where(R => R.IsActive).ToList().Find(C => C.Name.Trim() == resText3.Trim());

                                            if (ResTextThree != null)
                                            {
                                                res.ReservationText3ID = ResTextThree.ReservationText3ID;
                                            }
                                            else
                                            {
                                                res.ReservationText3ID = 0;
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[46])))
                                        {
                                            res.UserText3 = getValue(vTbl.Rows[i].ItemArray[46]);
                                        }

                                        // The guest is added before the reserver and the three
                                        // companions, so it is the first contact attached to the
                                        // reservation.
                                        res.AddContact(Guest.ContactID);

                                        #region RESERVER
                                        // The reserver and each companion are matched or created
                                        // just like the guest, then attached to the reservation.
                                        // The title-failure continue skips the whole row without
                                        // saving the reservation.
                                        SdlContact Reserver = SdlContact.GuestExists(-1, getValue(vTbl.Rows[i].ItemArray[48]), getValue(vTbl.Rows[i].ItemArray[49]), "", getValue(vTbl.Rows[i].ItemArray[53]));
                                        // Columns 47 to 55 hold the reserver's title, first and
                                        // last names, three phones, email, country and comment.
                                        // With no match, a new contact is filled the same way as
                                        // the guest's personal block, but with no address fields.
                                        if (Reserver == null || Reserver.ContactID <= 0)
                                        {
                                            Reserver = new SdlContact(-1);

                                            string title = "";
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[47])))
                                            {
                                                title = getValue(vTbl.Rows[i].ItemArray[47]);

                                                SdlLookupElement TitleLookup = SdlCache.LuLookupTitlesActive.list.Find(T => T.name == title);

                                                if (TitleLookup != null)
                                                {
                                                    Reserver.TitleID = TitleLookup.ID;
                                                }

                                                if (TitleLookup == null)
                                                {
                                                    Reserver.TitleID = SdlSequence.GetNextValue("SdlTitles");

                                                    string query = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + Utils.SQLSetIdStr(Reserver.TitleID) + ", " + Utils.SQLString(title, false) + ", " +
                        DatabaseHandler.SQLBoolean(true) + ")";
                                                    using (var vDatabase = DatabaseHandler.GetDatabaseHandler(SdlCache.ActiveVenue.ContactDatabaseName))
                                                    {
                                                        vDatabase.CreateCommand(query, null);
                                                        vDatabase.SetCommandTimeout(0);
                                                        if (vDatabase.ExecuteNonQuery() < 0)
                                                        {
                                                            Utils.WriteLog(new Exception("Could not insert title 2 " + title + " of " + vTbl.Rows.Count), Utils.LogType.Error);
                                                            vResults.Add(false);
                                                            continue;
                                                        }
                                                    }
                                                    SdlCache.LuLookupTitles = null; // The next row finds the new title.
                                                }
                                            }
                                            else
                                                Reserver.TitleID = SdlCache.ActiveVenue.DefaultTitleID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[48])))
                                                Reserver.Firstname = getValue(vTbl.Rows[i].ItemArray[48]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[49])))
                                                Reserver.Lastname = getValue(vTbl.Rows[i].ItemArray[49]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[50])))
                                                Reserver.TelNumberCell = getValue(vTbl.Rows[i].ItemArray[50]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[51])))
                                                Reserver.TelNumberHome = getValue(vTbl.Rows[i].ItemArray[51]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[52])))
                                                Reserver.TelNumberWork = getValue(vTbl.Rows[i].ItemArray[52]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[53])))
                                                Reserver.EmailAddress = getValue(vTbl.Rows[i].ItemArray[53]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[54])))
                                                Reserver.CountryID = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[54])).ID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[55])))
                                                Reserver.Comment = getValue(vTbl.Rows[i].ItemArray[55]);

                                        }
                                        #endregion

                                        // Each saved companion adds another true to the results,
                                        // which only affects whether any row succeeded.
                                        if (Reserver.Save(pActiveUserID) || Reserver.ContactID > 0)
                                        {
                                            vResults.Add(true);
                                            // AddContact runs only for a reserver that saved or
                                            // already existed. Otherwise the reservation is still
                                            // saved without one.
                                            res.AddContact(Reserver.ContactID);
                                        }


                                        #region VIP 1
                                        // Companion 1 uses columns 56 to 64 in the reserver's
                                        // order: title, first name, last name, cell, home and work
                                        // phones, email, country and comment.
                                        SdlContact VIP1Contact = SdlContact.GuestExists(-1, getValue(vTbl.Rows[i].ItemArray[57]), getValue(vTbl.Rows[i].ItemArray[58]), "", getValue(vTbl.Rows[i].ItemArray[62]));
                                        if (VIP1Contact == null || VIP1Contact.ContactID <= 0)
                                        {
                                            VIP1Contact = new SdlContact(-1);

                                            string title = "";
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[56])))
                                            {
                                                title = getValue(vTbl.Rows[i].ItemArray[56]);

                                                SdlLookupElement TitleLookup = SdlCache.LuLookupTitlesActive.list.Find(T => T.name == title);

                                                if (TitleLookup != null)
                                                {
                                                    VIP1Contact.TitleID = TitleLookup.ID;
                                                }

                                                if (TitleLookup == null)
                                                {
                                                    VIP1Contact.TitleID = SdlSequence.GetNextValue("SdlTitles");

                                                    string query = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + Utils.SQLSetIdStr(VIP1Contact.TitleID) + ", " + Utils.SQLString(title, false) + ", " +
                        DatabaseHandler.SQLBoolean(true) + ")";
                                                    using (var vDatabase = DatabaseHandler.GetDatabaseHandler(SdlCache.ActiveVenue.ContactDatabaseName))
                                                    {
                                                        vDatabase.CreateCommand(query, null);
                                                        vDatabase.SetCommandTimeout(0);
                                                        if (vDatabase.ExecuteNonQuery() < 0)
                                                        {
                                                            Utils.WriteLog(new Exception("Could not insert title 2 " + title + " of " + vTbl.Rows.Count), Utils.LogType.Error);
                                                            vResults.Add(false);
                                                            continue;
                                                        }
                                                    }
                                                    SdlCache.LuLookupTitles = null; // The next row finds the new title.
                                                }
                                            }
                                            else
                                                VIP1Contact.TitleID = SdlCache.ActiveVenue.DefaultTitleID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[57])))
                                                VIP1Contact.Firstname = getValue(vTbl.Rows[i].ItemArray[57]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[58])))
                                                VIP1Contact.Lastname = getValue(vTbl.Rows[i].ItemArray[58]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[59])))
                                                VIP1Contact.TelNumberCell = getValue(vTbl.Rows[i].ItemArray[59]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[60])))
                                                VIP1Contact.TelNumberHome = getValue(vTbl.Rows[i].ItemArray[60]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[61])))
                                                VIP1Contact.TelNumberWork = getValue(vTbl.Rows[i].ItemArray[61]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[62])))
                                                VIP1Contact.EmailAddress = getValue(vTbl.Rows[i].ItemArray[62]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[63])))
                                                VIP1Contact.CountryID = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[63])).ID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[64])))
                                                VIP1Contact.Comment = getValue(vTbl.Rows[i].ItemArray[64]);

                                        }
                                        #endregion

                                        if (VIP1Contact.Save(pActiveUserID) || VIP1Contact.ContactID > 0)
                                        {
                                            vResults.Add(true);
                                            res.AddContact(VIP1Contact.ContactID);
                                        }

                                        #region VIP 2
                                        // Companion 2 repeats the same layout in columns 65 to 73.
                                        SdlContact VIP2Contact = SdlContact.GuestExists(-1, getValue(vTbl.Rows[i].ItemArray[66]), getValue(vTbl.Rows[i].ItemArray[67]), "", getValue(vTbl.Rows[i].ItemArray[71]));
                                        if (VIP2Contact == null || VIP2Contact.ContactID <= 0)
                                        {
                                            VIP2Contact = new SdlContact(-1);
                                            string title = "";
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[65])))
                                            {
                                                title = getValue(vTbl.Rows[i].ItemArray[65]);

                                                SdlLookupElement TitleLookup = SdlCache.LuLookupTitlesActive.list.Find(T => T.name == title);

                                                if (TitleLookup != null)
                                                {
                                                    VIP2Contact.TitleID = TitleLookup.ID;
                                                }

                                                if (TitleLookup == null)
                                                {
                                                    VIP2Contact.TitleID = SdlSequence.GetNextValue("SdlTitles");

                                                    string query = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + Utils.SQLSetIdStr(VIP2Contact.TitleID) + ", " + Utils.SQLString(title, false) + ", " +
                        DatabaseHandler.SQLBoolean(true) + ")";
                                                    using (var vDatabase = DatabaseHandler.GetDatabaseHandler(SdlCache.ActiveVenue.ContactDatabaseName))
                                                    {
                                                        vDatabase.CreateCommand(query, null);
                                                        vDatabase.SetCommandTimeout(0);

                                                        if (vDatabase.ExecuteNonQuery() < 0)
                                                        {
                                                            Utils.WriteLog(new Exception("Could not insert title 4 " + title + " of " + vTbl.Rows.Count), Utils.LogType.Error);
                                                            vResults.Add(false);
                                                            continue;
                                                        }
                                                    }
                                                    SdlCache.LuLookupTitles = null; // The next row finds the new title.
                                                }
                                            }
                                            else
                                                VIP2Contact.TitleID = SdlCache.ActiveVenue.DefaultTitleID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[66])))
                                                VIP2Contact.Firstname = getValue(vTbl.Rows[i].ItemArray[66]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[67])))
                                                VIP2Contact.Lastname = getValue(vTbl.Rows[i].ItemArray[67]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[68])))
                                                VIP2Contact.TelNumberCell = getValue(vTbl.Rows[i].ItemArray[68]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[69])))
                                                VIP2Contact.TelNumberHome = getValue(vTbl.Rows[i].ItemArray[69]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[70])))
                                                VIP2Contact.TelNumberWork = getValue(vTbl.Rows[i].ItemArray[70]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[71])))
                                                VIP2Contact.EmailAddress = getValue(vTbl.Rows[i].ItemArray[71]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[72])))
                                                VIP2Contact.CountryID = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[72])).ID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[73])))
                                                VIP2Contact.Comment = getValue(vTbl.Rows[i].ItemArray[73]);

                                        }
                                        #endregion

                                        if (VIP2Contact.Save(pActiveUserID) || VIP2Contact.ContactID > 0)
                                        {
                                            vResults.Add(true);
                                            res.AddContact(VIP2Contact.ContactID);
                                        }

                                        #region VIP 3
                                        // Companion 3 repeats it in columns 74 to 82, the last
                                        // columns that import copies.
                                        SdlContact VIP3Contact = SdlContact.GuestExists(-1, getValue(vTbl.Rows[i].ItemArray[75]), getValue(vTbl.Rows[i].ItemArray[76]), "", getValue(vTbl.Rows[i].ItemArray[80]));
                                        if (VIP3Contact == null || VIP3Contact.ContactID <= 0)
                                        {
                                            VIP3Contact = new SdlContact(-1);
                                            string title = "";
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[74])))
                                            {
                                                title = getValue(vTbl.Rows[i].ItemArray[74]);

                                                SdlLookupElement TitleLookup = SdlCache.LuLookupTitlesActive.list.Find(T => T.name == title);

                                                if (TitleLookup != null)
                                                {
                                                    VIP3Contact.TitleID = TitleLookup.ID;
                                                }

                                                if (TitleLookup == null)
                                                {
                                                    VIP3Contact.TitleID = SdlSequence.GetNextValue("SdlTitles");

                                                    string query = "INSERT INTO SdlTitles (TitleID,Name,IsActive) VALUES (" + Utils.SQLSetIdStr(VIP3Contact.TitleID) + ", " + Utils.SQLString(title, false) + ", " +
                        DatabaseHandler.SQLBoolean(true) + ")";
                                                    using (var vDatabase = DatabaseHandler.GetDatabaseHandler(SdlCache.ActiveVenue.ContactDatabaseName))
                                                    {
                                                        vDatabase.CreateCommand(query, null);
                                                        vDatabase.SetCommandTimeout(0);

                                                        if (vDatabase.ExecuteNonQuery() < 0)
                                                        {
                                                            Utils.WriteLog(new Exception("Could not insert title 5 " + title + " of " + vTbl.Rows.Count), Utils.LogType.Error);
                                                            vResults.Add(false);
                                                            continue;
                                                        }
                                                    }
                                                    SdlCache.LuLookupTitles = null; // The next row finds the new title.
                                                }
                                            }
                                            else
                                                VIP3Contact.TitleID = SdlCache.ActiveVenue.DefaultTitleID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[75])))
                                                VIP3Contact.Firstname = getValue(vTbl.Rows[i].ItemArray[75]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[76])))
                                                VIP3Contact.Lastname = getValue(vTbl.Rows[i].ItemArray[76]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[77])))
                                                VIP3Contact.TelNumberCell = getValue(vTbl.Rows[i].ItemArray[77]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[78])))
                                                VIP3Contact.TelNumberHome = getValue(vTbl.Rows[i].ItemArray[78]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[79])))
                                                VIP3Contact.TelNumberWork = getValue(vTbl.Rows[i].ItemArray[79]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[80])))
                                                VIP3Contact.EmailAddress = getValue(vTbl.Rows[i].ItemArray[80]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[81])))
                                                VIP3Contact.CountryID = SdlCache.CountryGet(getValue(vTbl.Rows[i].ItemArray[81])).ID;

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[82])))
                                                VIP3Contact.Comment = getValue(vTbl.Rows[i].ItemArray[82]);
                                        }
                                        #endregion

                                        if (VIP3Contact.Save(pActiveUserID) || VIP3Contact.ContactID > 0)
                                        {
                                            vResults.Add(true);
                                            res.AddContact(VIP3Contact.ContactID);
                                        }

                                        // The deposit date type is copied from the venue before
                                        // saving, and payments are only written once the
                                        // reservation has an ID.
                                        res.DepositDateType = SdlCache.ActiveVenue.DepositDateType;

                                        // The reservation is saved only after every contact has
                                        // been attached. The ReservationID set by this save is the
                                        // one the payment transactions below refer to.
                                        if (res.Save(pActiveUserID))
                                        {
                                            #region Payment 1
                                            string paymentTypeName = string.Empty;
                                            string paymentDate = string.Empty;
                                            // A payment is only written when the type resolves, a
                                            // date is given and the amount is positive. For
                                            // example, "150,50" is read as 150.50, whatever the
                                            // machine culture.
                                            decimal paymentAmount = -1;
                                            // Payment 1 uses columns 35 to 37: type name, date and
                                            // amount.
                                            SdlPaymentType paymentType = null;
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[35])))
                                            {
                                                paymentTypeName = getValue(vTbl.Rows[i].ItemArray[35]);

                                                // The payment type is matched by exact name, and an
                                                // unknown name creates a new payment type. If that
                                                // save fails, paymentType stays null and no
                                                // transaction is written.
                                                paymentType = SdlCache.PaymentTypes.Find(pt => pt.Name == paymentTypeName);
                                                if (paymentType == null)
                                                {
                                                    SdlPaymentType newType = new SdlPaymentType { Name = paymentTypeName };
                                                    if (newType.Save())
                                                    {
                                                        paymentType = newType;
                                                    }
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[36])))
                                                paymentDate = getValue(vTbl.Rows[i].ItemArray[36]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[37])))
                                            {
                                                // Replacing the comma handles amounts written with a
                                                // decimal comma. An amount with a thousands
                                                // separator, such as "1,500.00", becomes "1.500.00"
                                                // and does not parse. The reservation catch then
                                                // logs it after the reservation is saved, and
                                                // neither payment for that row is written.
                                                if (getValue(vTbl.Rows[i].ItemArray[37]).Contains(","))
                                                    paymentAmount = decimal.Parse(getValue(vTbl.Rows[i].ItemArray[37]).Replace(",", "."), CultureInfo.InvariantCulture);
                                                else
                                                    paymentAmount = decimal.Parse(getValue(vTbl.Rows[i].ItemArray[37]), CultureInfo.InvariantCulture);
                                            }

                                            if (paymentType != null && !string.IsNullOrEmpty(paymentDate) && paymentAmount > 0)
                                            {
                                                // DateCreated and the date passed to SaveResTran
                                                // both come from DateTime.Parse in the current
                                                // culture, not from getDateValue, so payment dates
                                                // are not split day-first by position. AccountID
                                                // falls back to -1 when the reservation has no
                                                // agent.
                                                SdhTransaction trans = new SdhTransaction
                                                {
                                                    PaymentTypeID = paymentType.PaymentTypeID,
                                                    DateCreated = DateTime.Parse(paymentDate),
                                                    Amount = paymentAmount,
                                                    ReservationID = res.ReservationID,
                                                    AccountID = res.AgentID > 0 ? res.AgentID : -1,
                                                };
                                                // The transaction is saved under the venue's
                                                // interface user, with the payment date and a true
                                                // flag passed through to SaveResTran.
                                                trans.SaveResTran(SdlCache.ActiveVenue.InterfaceUserID, DateTime.Parse(paymentDate), true);
                                            }
                                            #endregion

                                            #region Payment 2
                                            string paymentTypeName2 = string.Empty;
                                            string paymentDate2 = string.Empty;
                                            // Payment 2 uses columns 38 to 40. Its amount starts
                                            // at 0 rather than -1, but both values fail the
                                            // positive-amount test, so a blank amount writes
                                            // nothing in either case.
                                            decimal paymentAmount2 = 0;
                                            SdlPaymentType paymentType2 = null;
                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[38])))
                                            {
                                                paymentTypeName2 = getValue(vTbl.Rows[i].ItemArray[38]);

                                                paymentType2 = SdlCache.PaymentTypes.Find(pt => pt.Name == paymentTypeName2);
                                                if (paymentType2 == null)
                                                {
                                                    SdlPaymentType newType = new SdlPaymentType { Name = paymentTypeName2 };
                                                    if (newType.Save())
                                                    {
                                                        paymentType2 = newType;
                                                    }
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[39])))
                                                paymentDate2 = getValue(vTbl.Rows[i].ItemArray[39]);

                                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[40])))
                                            {
                                                if (getValue(vTbl.Rows[i].ItemArray[40]).Contains(","))
                                                    paymentAmount2 = decimal.Parse(getValue(vTbl.Rows[i].ItemArray[40]).Replace(",", "."), CultureInfo.InvariantCulture);
                                                else
                                                    paymentAmount2 = decimal.Parse(getValue(vTbl.Rows[i].ItemArray[40]), CultureInfo.InvariantCulture);
                                            }
                                            if (paymentType2 != null && !string.IsNullOrEmpty(paymentDate2) && paymentAmount2 > 0)
                                            {
                                                SdhTransaction trans = new SdhTransaction
                                                {
                                                    PaymentTypeID = paymentType2.PaymentTypeID,
                                                    DateCreated = DateTime.Parse(paymentDate2),
                                                    Amount = paymentAmount2,
                                                    ReservationID = res.ReservationID,
                                                    AccountID = res.AgentID > 0 ? res.AgentID : -1,
                                                };

                                                trans.SaveResTran(SdlCache.ActiveVenue.InterfaceUserID, DateTime.Parse(paymentDate2), true);
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // A failed reservation save is logged with the guest's
                                            // name, and the guest's earlier true result still
                                            // stands.
                                            Utils.WriteLog(new Exception("Could not import reservation for contact : " + Guest.Firstname + " " + Guest.Lastname), Utils.LogType.Error);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Anything thrown while building or saving the reservation
                                        // ends here. Bookers, agents and companions saved before
                                        // the throw remain stored.
                                        Utils.WriteLog(ex, Utils.LogType.Error);
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // Reached when Save fails and the contact has no positive ID,
                                // which cannot happen for a matched existing guest.
                                Utils.WriteLog(new Exception("Could not import contact : " + Guest.Firstname + " " + Guest.Lastname), Utils.LogType.Error);
                                vResults.Add(false);
                            }
                        }
                        catch(Exception e)
                        {
                            // An exception from guest matching, title insertion or filling is
                            // logged here without adding a false to vResults, so such a row counts
                            // neither way.
                            Utils.WriteLog(e, Utils.LogType.Error);
                        }

                    }

                    // Returns true if at least one contact or companion was saved.
                    return vResults.Find(a => a);
                }

                // Reached only if import returned null.
                return false;

            }
            catch (Exception ex)
            {
                // Catches failures before the row loop, such as a workbook that cannot be read,
                // and the method then returns false.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// Creates one company account of type 3 per named row from columns A to Q. Column 0 is the
        /// name, 1 the country, 2 the account number, 3 the VAT number, 4 the telephone, 5 the fax
        /// and 6 the email. Columns 7 to 11 hold the postal country, province, city, street address
        /// and code, and 12 to 16 the same five work-address fields. No account with the same name
        /// is looked up before a row is saved.
        /// </summary>
        private static bool importCompanies(Stream pStream,int pActiveUserID)
        {
            // Counts successful saves only. It is the sole input to the returned bool and sits
            // outside the try, so the result can still be computed after an exception.
            int CompaniesInserted = 0;

            try
            {
                mWorkBook = new XLWorkbook(pStream);
                mWorkSheet = mWorkBook.Worksheets.Worksheet(1);

                int TotalRows = mWorkSheet.LastRowUsed().RowNumber();

                // Seventeen columns, A to Q, are copied, and any further columns in the sheet are
                // ignored.
                DataTable vTbl = import(mWorkSheet.Range(1, 1, TotalRows, 17));
                mWorkBook.Dispose(); // The table holds the cells, so the workbook is released.

                int TblCnt = vTbl.Rows.Count;

                SdlAccount acc;
                // The null check comes after vTbl.Rows.Count has already been read. A null table
                // would already have thrown into the outer catch.
                if (vTbl != null)
                {
                    // Starts at 1 so the header row is skipped.
                    for (int i = 1; i < vTbl.Rows.Count; i++)
                    {
                        try
                        {
                            // Rows without a company name in column 0 are skipped.
                            if (string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[0])))
                            {
                                continue;
                            }

                            // A fresh account is built for each row with ID -1 and account type 3,
                            // the same type the contact import gives new booker and agent
                            // accounts.
                            acc = new SdlAccount(-1);
                            acc.accountTypeID = 3;

                            acc.name = getValue(vTbl.Rows[i].ItemArray[0]);

                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[1])))
                            {
                                // Country names must match exactly, including case. An unmatched
                                // name leaves the country unset.
                                foreach (SdlCountry countr in SdlCache.Countries)
                                {
                                    // Unlike the contact import, which resolves countries through
                                    // SdlCache.CountryGet, this loop compares the cached country
                                    // names itself and stops at the first match.
                                    if (countr.Name == getValue(vTbl.Rows[i].ItemArray[1]))
                                    {
                                        acc.countryID = countr.ID;

                                        break;
                                    }
                                }
                            }

                            // Account number, telephone, fax and email are copied as plain text
                            // when present.
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[2])))
                                acc.AccountNumber = getValue(vTbl.Rows[i].ItemArray[2]);

                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[3])))
                            {
                                acc.VATRegNumber = getValue(vTbl.Rows[i].ItemArray[3]);
                                // A VAT number marks the account as taxed, and there is no other
                                // way to set Taxed.
                                acc.Taxed = true;
                            }

                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[4])))
                                acc.telNo = getValue(vTbl.Rows[i].ItemArray[4]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[5])))
                                acc.faxNo = getValue(vTbl.Rows[i].ItemArray[5]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[6])))
                                acc.emailAddress = getValue(vTbl.Rows[i].ItemArray[6]);

                            // Column 7, the postal country, is resolved by the same exact-name
                            // loop. The province, city, address and code in columns 8 to 11 are
                            // copied even when the country did not match.
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[7])))
                            {
                                foreach (SdlCountry cntry in SdlCache.Countries)
                                {
                                    if (cntry.Name == getValue(vTbl.Rows[i].ItemArray[7]))
                                    {
                                        acc.AddressPostalCntryID = cntry.ID;
                                        break;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[8])))
                                acc.AddressPostalProv = getValue(vTbl.Rows[i].ItemArray[8]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[9])))
                                acc.AddressPostalCity = getValue(vTbl.Rows[i].ItemArray[9]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[10])))
                                acc.AddressPostalAddress = getValue(vTbl.Rows[i].ItemArray[10]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[11])))
                                acc.AddressPostalCode = getValue(vTbl.Rows[i].ItemArray[11]);

                            // Column 12, the work country, follows the same rule, and columns 13
                            // to 16 are copied whether or not it matched.
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[12])))
                            {
                                foreach (SdlCountry cntry in SdlCache.Countries)
                                {
                                    if (cntry.Name == getValue(vTbl.Rows[i].ItemArray[12]))
                                    {
                                        acc.AddressWorkCntryID = cntry.ID;
                                        break;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[13])))
                                acc.AddressWorkProv = getValue(vTbl.Rows[i].ItemArray[13]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[14])))
                                acc.AddressWorkCity = getValue(vTbl.Rows[i].ItemArray[14]);
                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[15])))
                                acc.AddressWorkAddress = getValue(vTbl.Rows[i].ItemArray[15]);

                            if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[16])))
                                acc.AddressWorkCode = getValue(vTbl.Rows[i].ItemArray[16]);

                            object message;
                            // The message filled in by Save is left unused. A false result is
                            // simply not counted, and the next row is tried.
                            if (acc.Save(pActiveUserID,out message))
                            {
                                CompaniesInserted++;
                            }
                        }
                        catch(Exception e)
                        {
                            // Row errors are logged and the loop goes on. They do not change
                            // CompaniesInserted.
                            Utils.WriteLog(e, Utils.LogType.Error);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Workbook and table failures land here. Rows saved before the failure still count
                // toward the result.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            // Success means at least one account saved. Failed rows are only logged.
            if (CompaniesInserted <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Creates product categories, sub-categories and products from columns A to O, and returns
        /// which rows were added and which named an existing product. Column 0 is the category, 1
        /// the sub-category, 2 the product name and 3 its description. Columns 4 and 5 hold the
        /// sell and cost prices. Columns 6 to 11 are yes-or-blank flags for sell price, cost price,
        /// quantity on hand, stock item, recipe and bulk. Column 12 is the unit kind, 13 the
        /// measure name and 14 the barcode.
        /// </summary>
        public static ImportedProductsStruct ImportProducts(PostedFile pFile, ImportedDocTypes pImportDocID, int pActiveUserID)
        {
            // The lists are reset on every call. mProductList is a shared static, so the returned
            // struct's lists are the same instances until the next import replaces them.
            mProductList.AddedProducts = new List<SdhProduct>();

            mProductList.ExistingProducts = new List<SdhProduct>();

            // Files that do not end in .xlsx or .xls return the two empty lists without any log
            // entry.
            if (pFile.FileName.EndsWith(".xlsx") || pFile.FileName.EndsWith(".xls"))
            {
                // The bytes are only wrapped once the name has passed the extension test.
                Stream FileStream = new MemoryStream(pFile.Data);

                try
                {
                    mWorkBook = new XLWorkbook(FileStream);
                    mWorkSheet = mWorkBook.Worksheets.Worksheet(1);

                    int TotalRows = mWorkSheet.LastRowUsed().RowNumber();

                    // Fifteen columns, A to O, are read.
                    DataTable vTbl = import(mWorkSheet.Range(1, 1, TotalRows, 15));
                    mWorkBook.Dispose(); // The table holds the cells, so the workbook is released.

                    if (vTbl != null)
                    {
                        // Index 0 is the header row, so products start at 1. Each row runs in its
                        // own try, so a bad row only loses itself.
                        for (int i = 1; i < vTbl.Rows.Count; i++)
                        {
                            try
                            {
                                string proCat = getValue(vTbl.Rows[i].ItemArray[0]);

                                // A row needs both a category in column 0 and a product name in
                                // column 2, otherwise it is skipped.
                                if (string.IsNullOrEmpty(proCat))
                                {
                                    continue;
                                }

                                string proDesc = getValue(vTbl.Rows[i].ItemArray[2]);

                                if (string.IsNullOrEmpty(proDesc))
                                {
                                    continue;
                                }

                                // Both objects are new for each row, and the product is linked to
                                // the category and sub-category IDs resolved below.
                                SubCategory MySubCategory = new SubCategory();

                                SdhProduct MyProduct = new SdhProduct();

                                
                                //Insert PROD CAT
                                SdhProductType vProductType = new SdhProductType();

                                if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[0])))
                                {
                                    // The category name also becomes its description, both taken
                                    // verbatim from column 0.
                                    vProductType.Name = getValue(vTbl.Rows[i].ItemArray[0]);
                                    vProductType.Description = vProductType.Name;
                                    bool boolFound = false;
                                    // A null cache means no category is found, and a new one is
                                    // saved.
                                    if (SdlCache.ProductTypes != null)
                                    {
                                        foreach (SdhProductType proctype in SdlCache.ProductTypes)
                                        {
                                            // Categories, sub-categories and products all match by
                                            // trimmed name, ignoring case.
                                            if (string.Compare(proctype.Name.Trim(), vProductType.Name.Trim(), true) == 0)
                                            {
                                                boolFound = true;
                                                // Only the ID is taken from the cached category. The
                                                // row's spelling of the name is not written back.
                                                vProductType.ProductTypeID = proctype.ProductTypeID;
                                                break;
                                            }
                                        }
                                    }
                                    if (!boolFound)
                                    {
                                        // A new category is saved with ID -1 under the active
                                        // venue.
                                        vProductType.ProductTypeID = -1;
                                        vProductType.VenueID = SdlCache.ActiveVenue.VenueID;
                                        if(vProductType.Save())
                                        {
                                            // The cache is reloaded after each insert so that the
                                            // next row finds the new category. If the save fails,
                                            // the whole row is skipped.
                                            SdlCache.ProductTypes = SdhProductTypes.LoadAll();
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    //Insert SUB CAT
                                    if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[1])))
                                    {
                                        // The sub-category is named from column 1, and the name is
                                        // reused as its description.
                                        MySubCategory.Name = getValue(vTbl.Rows[i].ItemArray[1]);
                                        MySubCategory.Description = MySubCategory.Name;
                                        boolFound = false;

                                        // The loop looks for a sub-category with the same trimmed
                                        // name under the category resolved above. For example, if
                                        // "Juice" exists only under "Drinks" and the row's
                                        // category is "Food", that entry is passed over and a new
                                        // "Juice" is saved under "Food".
                                        if (SdlCache.SubCategories != null)
                                        {
                                            foreach (SubCategory subCat in SdlCache.SubCategories)
                                            {
                                                if (string.Compare(subCat.Name.Trim(), MySubCategory.Name.Trim(), true) == 0)
                                                {
                                                    boolFound = true;
                                                    // A sub-category with the same name under a
                                                    // different category does not count as found, so
                                                    // the search goes on and, failing that, the
                                                    // !boolFound branch saves it under this category.
                                                    if (subCat.ProductTypeID == vProductType.ProductTypeID)
                                                    {
                                                        MySubCategory.SubCategoryID = subCat.SubCategoryID;

                                                        break;
                                                    }
                                                    else
                                                    {
                                                        MySubCategory.SubCategoryID = -1;
                                                        boolFound = false;
                                                    }
                                                        
                                                }
                                            }
                                        }
                                        if (!boolFound)
                                        {
                                            MySubCategory.SubCategoryID = -1;
                                            MySubCategory.ProductTypeID = vProductType.ProductTypeID;
                                            // If Save leaves the ID unchanged, the product below
                                            // is linked with SubCategoryID -1.
                                            MySubCategory.Save();

                                            // The reload happens whether or not Save succeeded.
                                            // When the sub-category column is blank, MySubCategory
                                            // keeps the ID set by the SubCategory constructor.
                                            SdlCache.SubCategories = SubCategories.LoadAll();
                                        }
                                    }

                                    //Insert PROD
                                    MyProduct.SubCategoryID = MySubCategory.SubCategoryID;
                                    // The product takes the resolved category and sub-category IDs
                                    // before the name check, so entries in both the added and the
                                    // existing lists carry them.
                                    MyProduct.ProductTypeID = vProductType.ProductTypeID;

                                    if (!string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[2])))
                                    {
                                        MyProduct.Name = getValue(vTbl.Rows[i].ItemArray[2]);
                                        // A blank description column falls back to the product
                                        // name.
                                        if (string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[3])))
                                            MyProduct.Description = MyProduct.Name;
                                        else
                                            MyProduct.Description = getValue(vTbl.Rows[i].ItemArray[3]);

                                        boolFound = false;

                                        // A null product cache means no name is treated as
                                        // existing.
                                        if (SdlCache.Products != null)
                                        {
                                            foreach (SdhProduct prod in SdlCache.Products)
                                            {
                                                // An existing product with the same name is never
                                                // updated. The row's values go to ExistingProducts
                                                // only.
                                                if (string.Compare(prod.Name.Trim(), MyProduct.Name.Trim(),true) == 0)
                                                {
                                                    boolFound = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!boolFound)
                                        {
                                            // Both prices start at 0 and stay 0 when their text
                                            // does not parse.
                                            decimal sellprice=0;
                                            decimal costprice=0;

                                            bool hassellprice = false;
                                            bool isstockitem = false;
                                            bool isrecipe = false;
                                            bool boolBulkProduct = false;

                                            string volUnit = string.Empty;
                                            string Quant = string.Empty; ;
                                            string barcode = string.Empty;

                                            // TryParse leaves zero when the price text does not
                                            // parse. Columns 4 and 5 give the values, while the
                                            // flags in columns 6 to 11 are set by any non-blank
                                            // text at all.
                                            decimal.TryParse(getValue(vTbl.Rows[i].ItemArray[4]),out sellprice);

                                            decimal.TryParse(getValue(vTbl.Rows[i].ItemArray[5]), out costprice);

                                            // Trim makes a cell that holds only spaces count as
                                            // blank, so it does not set the flag.
                                            hassellprice = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[6]).Trim());
                                            bool hasCostPrice = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[7]).Trim());
                                            bool hasQtyOnHand = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[8]).Trim());
                                            isstockitem = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[9]).Trim());
                                            isrecipe = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[10]).Trim());
                                            boolBulkProduct = !string.IsNullOrEmpty(getValue(vTbl.Rows[i].ItemArray[11]).Trim());

                                            // Upper-casing makes "v", "Vol" and "vol" all count as
                                            // volume. Quant is trimmed but keeps its case for the
                                            // exact name match below.
                                            volUnit = getValue(vTbl.Rows[i].ItemArray[12]).Trim().ToUpper();
                                            Quant = getValue(vTbl.Rows[i].ItemArray[13]).Trim();
                                            barcode = getValue(vTbl.Rows[i].ItemArray[14]);

                                            // The sell-price flag in column 6, not the price in
                                            // column 4, decides whether the product is sold. A
                                            // price with a blank flag is ignored, and the product
                                            // is never sold.
                                            MyProduct.NeverSold = !hassellprice;
                                            if (hassellprice)
                                            {
                                                MyProduct.Price = sellprice;
                                            }

                                            // A non-blank cost-price flag makes the product
                                            // purchasable at the cost from column 5.
                                            if (hasCostPrice)
                                            {
                                                MyProduct.CanBePurchased = true;
                                                MyProduct.CostPrice = costprice;
                                            }

                                            // Column 8 only clears NeverIssued, and no quantity is
                                            // read from it.
                                            if (hasQtyOnHand)
                                            {
                                                MyProduct.NeverIssued = false;
                                            }

                                            // A stock item gets reorder level 0 and is explicitly
                                            // marked as not a recipe.
                                            if (isstockitem)
                                            {
                                                MyProduct.IsStockItem = true;
                                                MyProduct.ReOrderLevel = 0;
                                                MyProduct.IsRecipe = false;
                                            }
                                            // Stock-item wins over recipe when both flags are set.
                                            if (isrecipe && !isstockitem)
                                            {
                                                // Setting CanBePurchased to false here overrides any
                                                // cost-price flag set above.
                                                MyProduct.IsRecipe = true;
                                                MyProduct.IsStockItem = false;
                                                MyProduct.CanBePurchased = false;
                                                MyProduct.IsBulkProduct = false;
                                            }

                                            // A product becomes bulk only if it has a measure
                                            // unit, no sell price and is not a recipe. Bulk
                                            // products are never sold, and they are only issued
                                            // when they are also stock items.
                                            if (boolBulkProduct && !string.IsNullOrEmpty(volUnit) && !hassellprice && !isrecipe)
                                            {
                                                MyProduct.IsBulkProduct = true;
                                                MyProduct.CanBePurchased = true;
                                                MyProduct.NeverSold = true;
                                                // For example, a row with the bulk flag, unit "V",
                                                // no sell flag, no recipe flag and the stock flag
                                                // set gives NeverIssued false. The same row without
                                                // the stock flag gives NeverIssued true.
                                                MyProduct.NeverIssued = (isstockitem ? false: true);
                                            }

                                            if (!string.IsNullOrEmpty(volUnit))
                                            {
                                                // -1 means no measure was found, and salesQty 0 is
                                                // the matching default. The final check applies them
                                                // only when both measure values were set.
                                                int measureType = -1;
                                                int measureID = -1;
                                                int salesQty = 0;
                                                
                                                // The unit text is upper-cased, so any value
                                                // containing "V" picks volume and is checked before
                                                // "W" for weight. With no matching measure, the
                                                // measurement fields keep their defaults.
                                                if (volUnit.Contains("V"))
                                                {
                                                    // Volumes are walked in cache order, and the loop
                                                    // stops at the first acceptable entry.
                                                    measureType = (int)MeasurementTypes.Liquid;

                                                    foreach (ProductVolume vol in SdlCache.ProductVolumes)
                                                    {
                                                        // boolBulkProduct here is the raw flag from column
                                                        // 11, not MyProduct.IsBulkProduct. A flagged row
                                                        // that failed the bulk test above therefore still
                                                        // looks only for "Unspecified".
                                                        if (boolBulkProduct && (vol.Name == "Unspecified"))
                                                        {
                                                            measureID = vol.VolumeID;
                                                            salesQty = vol.AmountInML;
                                                            break;
                                                        }
                                                        else if (!boolBulkProduct)
                                                        {
                                                            // With no quantity given, the first cached volume or
                                                            // weight is used. For bulk products only the entry
                                                            // named "Unspecified" is accepted.
                                                            if (string.IsNullOrEmpty(Quant))
                                                            {
                                                                measureID = vol.VolumeID;
                                                                salesQty = vol.AmountInML;
                                                                break;
                                                            }
                                                            else if (vol.Name == Quant)
                                                            {
                                                                // Quant is compared with the volume name exactly,
                                                                // including case. An unmatched name leaves measureID
                                                                // at -1.
                                                                measureID = vol.VolumeID;
                                                                salesQty = vol.AmountInML;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (volUnit.Contains("W"))
                                                {
                                                    // Weights mirror the volume search, with AmountInMG
                                                    // in place of AmountInML as the sales quantity.
                                                    measureType = (int)MeasurementTypes.Dry;

                                                    foreach (ProductWeight wei in SdlCache.ProductWeights)
                                                    {
                                                        if (boolBulkProduct && (wei.Name == "Unspecified"))
                                                        {
                                                            measureID = wei.WeightID;
                                                            salesQty = wei.AmountInMG;
                                                            break;
                                                        }
                                                        else if (!boolBulkProduct)
                                                        {
                                                            if (string.IsNullOrEmpty(Quant))
                                                            {
                                                                measureID = wei.WeightID;
                                                                salesQty = wei.AmountInMG;
                                                                break;
                                                            }
                                                            else if (wei.Name == Quant)
                                                            {
                                                                measureID = wei.WeightID;
                                                                salesQty = wei.AmountInMG;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                // Both values must be positive for the measure to be
                                                // applied. A unit with no matching volume or weight
                                                // leaves SalesQuantity and the measurement IDs as
                                                // they were.
                                                if (measureType > 0 && measureID > 0)
                                                {
                                                    MyProduct.SalesQuantity = salesQty;
                                                    MyProduct.MeasurementTypeID = measureType;
                                                    MyProduct.MeasurementID = measureID;
                                                }
                                            }

                                            // The barcode is copied as written, without the
                                            // trimming applied to the unit and quantity.
                                            if (!string.IsNullOrEmpty(barcode))
                                            {
                                                MyProduct.BarCode = barcode;
                                            }

                                            // A product only counts as added when Save succeeds
                                            // and yields a positive ProductID. Otherwise it ends
                                            // up in neither list.
                                            if (MyProduct.Save() && MyProduct.ProductID > 0)
                                            {
                                                // Rates are set up only for products whose
                                                // sell-price flag was set, since NeverSold is false
                                                // only in that case.
                                                if (!MyProduct.NeverSold)
                                                {
                                                    if (SdlCache.RateNames != null)
                                                    {
                                                        // The venue's default rate name is used, or the
                                                        // first rate name when the default is missing.
                                                        // First() throws if the list is empty, and the row
                                                        // catch then logs it after the product has already
                                                        // been saved.
                                                        SdhRateName rateName = SdlCache.RateNames.Find(a => a.RateNameID == SdlCache.ActiveVenue.DefaultRateNameID) ?? SdlCache.RateNames.First();

                                                        // The Contains check keeps the rate name's product
                                                        // list free of duplicates and skips the save when
                                                        // nothing changed.
                                                        if (!rateName.ProductIDs.Contains(MyProduct.ProductID))
                                                        {
                                                            rateName.ProductIDs.Add(MyProduct.ProductID);
                                                            rateName.Save();
                                                        }

                                                        // Monthly rates are added for 12 months at the sell
                                                        // price, on the rate name the product was added to.
                                                        new SdhMonthRates().AddNewProductRates(MyProduct.ProductID, -1, rateName.RateNameID, 12, MyProduct.Price);
                                                    }
                                                }
                                                // The product cache is reloaded after each insert,
                                                // so a later row with the same name counts as
                                                // existing.
                                                SdlCache.Products = SdhProducts.LoadAll(false);
                                                // Only saved products reach AddedProducts, after the
                                                // rates and the cache reload are done.
                                                mProductList.AddedProducts.Add(MyProduct);
                                            }
                                        }
                                        else
                                            mProductList.ExistingProducts.Add(MyProduct);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing row is logged and the loop moves on. Categories and
                                // sub-categories the row already saved remain.
                                Utils.WriteLog(e, Utils.LogType.Error);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures before or around the loop are logged, and the lists are returned as
                    // they stand, empty or partly filled.
                    Utils.WriteLog(ex, Utils.LogType.Error);
                }

            }

            // Returns the shared struct, with both lists empty when the file was skipped or failed
            // before any row.
            return mProductList;
        }

        /// <summary>
        /// Maps ledger accounts onto products, levies, payment types, expense types, product types
        /// and sub-categories, read from columns A to N of the first sheet. Column 0 is the name
        /// being mapped, 1 the account, 2 its description, 3 the account type, and 4 a number from
        /// 1 to 6 that selects the kind of item. Each matched row becomes a GLCodesTableRow. Sheet
        /// rows replace matching rows in the returned object's TableData, and the method makes no
        /// save call of its own.
        /// </summary>
        public static SdlGLCodesWeb ImportGLCodes(PostedFile pFile)
        {
            // The object is created first, so its existing TableData can be merged and returned
            // even when the sheet fails to load.
            SdlGLCodesWeb GlCodesWeb = new SdlGLCodesWeb(null);
            // Collects the rows built from the sheet. It stays empty when no row matched.
            List<SdlGLCodesWeb.GLCodesTableRow> AllRows = new List<SdlGLCodesWeb.GLCodesTableRow>();
            try
            {
                // The stream is disposed once the workbook is built, which relies on XLWorkbook
                // having read it completely in the constructor.
                using (Stream FileStream = new MemoryStream(pFile.Data))
                {
                    mWorkBook = new XLWorkbook(FileStream);
                }
                mWorkSheet = mWorkBook.Worksheets.Worksheet(1);
                int TotalRows = mWorkSheet.LastRowUsed().RowNumber();
                // Columns A to N are copied, and the loop below reads only indexes 0 to 4.
                DataTable vTbl = import(mWorkSheet.Range(1, 1, TotalRows, 14));
                mWorkBook.Dispose(); // The table holds the cells, so the workbook is released.
                if (vTbl != null)
                {
                    SdlGLCodesWeb.GLCodesTableRow codeInfo;
                    List<SdlLookupElement> PosRevenueID = SdlCache.LuLookupPOSRevenueIDs.list;
                    if (!SdlCache.ListIsNullOrEmpty(PosRevenueID))
                        PosRevenueID = PosRevenueID.Where(R => R.IsActive).ToList();

                    // Products, levies, expense types and payment types are loaded once per call,
                    // inactive entries included. A mapping may target an inactive item that still
                    // has transactions, as the TransExist checks below allow.
                    List<SdhProduct> Products = SdhProducts.LoadAll(IncludeInActive: true);
                    List<Structs.LevyInfo> Levies = SdhLevies.LoadAll(IncludeInactive: true);
                    List<SdlExpenseType> ExpenseTypes = SdlExpenseTypes.LoadAll(IncludeInactive: true);
                    List<SdlPaymentType> PaymentTypes = SdlPaymentTypes.LoadAll(IncludeInactive: true);

                    // The loop starts at 1 to skip the header row. For that reason the messages
                    // report "rowIndex of Count - 1".
                    for (var rowIndex = 1; rowIndex < vTbl.Rows.Count; rowIndex++)
                    {
                        try
                        {
                            string val = vTbl.Rows[rowIndex].ItemArray[0] == null ? "" : vTbl.Rows[rowIndex].ItemArray[0].ToString();
                            if (string.IsNullOrEmpty(val))
                            {
                                Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count -1) + " -  No Lordalia Code specified"), Utils.LogType.Error);
                                continue;
                            }

                            // Account, description and account type are trimmed. The name in
                            // column 0 is not trimmed here, so its spaces must match the stored
                            // name exactly, except in the cases that trim it themselves.
                            string account = (vTbl.Rows[rowIndex].ItemArray[1] == null ? "" : vTbl.Rows[rowIndex].ItemArray[1].ToString()).Trim();

                            string desc = (vTbl.Rows[rowIndex].ItemArray[2] == null ? "" : vTbl.Rows[rowIndex].ItemArray[2].ToString()).Trim();

                            string level = (vTbl.Rows[rowIndex].ItemArray[3] == null ? string.Empty : vTbl.Rows[rowIndex].ItemArray[3].ToString()).Trim();

                            // A blank cell here is an empty string, not null, so Convert.ToInt32
                            // throws. The per-row catch logs the error and skips the row. Values
                            // outside 1..6 fall through the switch and the row is dropped without
                            // a log entry.
                            int rowFilter = vTbl.Rows[rowIndex].ItemArray[4] == null ? -1 : Convert.ToInt32(vTbl.Rows[rowIndex].ItemArray[4]);

                            // Column 4 selects the kind of item: 1 product, 2 levy, 3 payment
                            // type, 4 expense type, 5 product type and 6 sub-category.
                            switch (rowFilter)
                            {
                                case 1://Products
                                    #region Products

                                    // The untouched text, with any "(Purchases)" suffix, is kept
                                    // as the row name. The stripped text is only used for the
                                    // lookup.
                                    string lordaliaCode = val;
                                    // For example, "Coffee (Purchases)" becomes "Coffee" for
                                    // matching, while lordaliaCode keeps the full text to pick the
                                    // purchase branch and to name the row.
                                    if (val.Contains("(Purchases)"))
                                        val = val.Replace("(Purchases)", string.Empty).Trim();

                                    SdhProduct Product = Products.Find(P =>
                                    {

                                        // Names must be exactly equal, including case, once the
                                        // cell text is trimmed.
                                        if (P.Name != val.Trim())
                                            return false;

                                        if (!lordaliaCode.Contains("(Purchases)"))
                                        {
                                            // A sale mapping needs a product that has
                                            // transactions, or one that is active and sold.
                                            if (P.TransExist || (P.IsActive && !P.NeverSold))
                                            {
                                                return true;
                                            }
                                        }

                                        if (lordaliaCode.Contains("(Purchases)"))
                                        {
                                            // A purchase mapping only matches products with ID
                                            // 1000 or above. The type and sub-category cases use
                                            // the same threshold.
                                            if (P.ProductID >= 1000)
                                            {
                                                if (P.Purchased || (P.IsActive && P.CanBePurchased))
                                                {
                                                    return true;
                                                }
                                            }
                                        }

                                        return false;

                                    });

                                    // A product with no match is skipped without a log entry,
                                    // unlike the other kinds below.
                                    if (Product == null || Product.ProductID <= 0)
                                        continue;

                                    // The argument position passed to GetCodeInfo selects the kind
                                    // of item: first product sales, second payment type, third
                                    // expense type, fourth levy, fifth product purchases, sixth
                                    // product-type sales, seventh sub-category sales, eighth
                                    // product-type purchases and ninth sub-category purchases.
                                    // Every other position gets -1.
                                    if (lordaliaCode.Contains("(Purchases)"))
                                        codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, -1, Product.ProductID, -1, -1, -1, -1);
                                    else
                                        codeInfo = GlCodesWeb.GetCodeInfo(Product.ProductID, -1, -1, -1, -1, -1, -1, -1, -1);

                                    // The sheet's account, description and type overwrite whatever
                                    // GetCodeInfo returned for those fields.
                                    codeInfo.GLAccount = account;
                                    codeInfo.GLAccountDescription = desc;
                                    codeInfo.GLAccountType = level;
                                    codeInfo.Name = lordaliaCode;
                                    codeInfo.GLType = rowFilter;
                                    codeInfo.ID = Product.ProductID;
                                    codeInfo.ProductTypeName = SdhProducts.GetProductTypeName(Product.ProductID);
                                    // RowFilter 5 marks a product purchase mapping. A sale mapping
                                    // gets 1 when IsNonAccommodation is false and 2 when it is
                                    // true.
                                    if (lordaliaCode.Contains("(Purchases)"))
                                        codeInfo.RowFilter = 5;
                                    else if (!SdlCache.IsNonAccommodation(Product.ProductID))
                                        codeInfo.RowFilter = 1;
                                    else
                                        codeInfo.RowFilter = 2;

                                    // Only the first sheet row for a given GLType, RowFilter and ID
                                    // is kept, so later duplicates in the sheet are ignored.
                                    if (!AllRows.Any(G => G.GLType == codeInfo.GLType && G.RowFilter == codeInfo.RowFilter && G.ID == codeInfo.ID))
                                        AllRows.Add(codeInfo);
                                    break;
                                #endregion
                                case 2://Levies
                                    #region Levies

                                    // LevyInfo is a struct, so Find returns default when nothing
                                    // matches. An ID of zero or below is what means "not found"
                                    // here, not null.
                                    Structs.LevyInfo Levy = Levies.Find(L => L.mName == val && (L.mIsActive || L.mTransExist));

                                    if (Levy.mLevyID <= 0)
                                    {
                                        Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count - 1) + " -  No Levy found matching name - " + val), Utils.LogType.Error);
                                        continue;
                                    }
                                    else
                                    {
                                        codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, Levy.mLevyID, -1, -1, -1, -1, -1);

                                        codeInfo.GLAccount = account;
                                        codeInfo.GLAccountDescription = desc;
                                        codeInfo.GLAccountType = level;
                                        codeInfo.Name = val;
                                        codeInfo.GLType = rowFilter;
                                        codeInfo.ID = Levy.mLevyID;
                                        codeInfo.RowFilter = 2;

                                        // Levies, payment types and expense types compare only
                                        // GLType and ID, since each of these cases gives its rows
                                        // a single RowFilter value.
                                        if (!AllRows.Any(G => G.GLType == codeInfo.GLType && G.ID == codeInfo.ID))
                                            AllRows.Add(codeInfo);
                                    }
                                    break;
                                #endregion
                                case 3: //Payment Types
                                    #region PaymentTypes
                                    // Payment types match by exact name and must be active or have
                                    // transactions. A failed match is logged with the sheet's
                                    // name.
                                    SdlPaymentType PaymentType = PaymentTypes.Find(P => P.Name == val && (P.IsActive || P.TransExist));

                                    if (PaymentType == null || PaymentType.PaymentTypeID <= 0)
                                    {
                                        Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count - 1) + " -  No PaymentType found matching name - " + val), Utils.LogType.Error);
                                        continue;
                                    }
                                    else
                                    {
                                        codeInfo = GlCodesWeb.GetCodeInfo(-1, PaymentType.PaymentTypeID, -1, -1, -1, -1, -1, -1, -1);

                                        codeInfo.GLAccount = account;
                                        codeInfo.GLAccountDescription = desc;
                                        codeInfo.GLAccountType = level;
                                        codeInfo.Name = val;
                                        codeInfo.GLType = rowFilter;
                                        codeInfo.ID = PaymentType.PaymentTypeID;
                                        codeInfo.RowFilter = 3;

                                        if (!AllRows.Any(G => G.GLType == codeInfo.GLType && G.ID == codeInfo.ID))
                                            AllRows.Add(codeInfo);
                                    }
                                    break;
                                #endregion
                                case 4: //Expense Types
                                    #region ExpenseTypes
                                    // Expense types follow the same rule as payment types.
                                    SdlExpenseType ExpenseType = ExpenseTypes.Find(E => E.Name == val && (E.IsActive || E.TransExist));

                                    if (ExpenseType == null || ExpenseType.ExpenseTypeID <= 0)
                                    {
                                        Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count - 1) + " -  No ExpenseType found matching name - " + val), Utils.LogType.Error);
                                        continue;
                                    }
                                    else
                                    {
                                        codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, ExpenseType.ExpenseTypeID, -1, -1, -1, -1, -1, -1);

                                        codeInfo.GLAccount = account;
                                        codeInfo.GLAccountDescription = desc;
                                        codeInfo.GLAccountType = level;
                                        codeInfo.Name = val;
                                        codeInfo.GLType = rowFilter;
                                        codeInfo.ID = ExpenseType.ExpenseTypeID;
                                        codeInfo.RowFilter = 4;

                                        if(!AllRows.Any(G => G.GLType == codeInfo.GLType && G.ID == codeInfo.ID))
                                            AllRows.Add(codeInfo);
                                    }
                                    break;
                                #endregion
                                case 5: //Product Types
                                    #region ProductType
                                    // lordaliaCode is declared in the product case, but C# scopes
                                    // it to the whole switch block, so it is reassigned here
                                    // before use.
                                    lordaliaCode = val;

                                    if (val.Contains("(Purchases)"))
                                        val = val.Replace("(Purchases)", string.Empty).Trim();

                                    // A product type matches by exact name only when at least one
                                    // product of that type qualifies. For sales, that means a
                                    // product with transactions, or an active, sold product in an
                                    // active type. For purchases, it means the same ID-1000 and
                                    // purchasable test used for products.
                                    SdhProductType ProductType = SdlCache.ProductTypes.Find(E =>
                                    {
                                        if (E.Name != val)
                                            return false;

                                        if (!lordaliaCode.Contains("(Purchases)"))
                                        {
                                            if (!Products.Any(P => P.ProductTypeID == E.ProductTypeID && (P.TransExist || (E.IsActive && P.IsActive && !P.NeverSold))))
                                            {
                                                return false;
                                            }
                                        }

                                        if (lordaliaCode.Contains("(Purchases)"))
                                        {
                                            if (!Products.Any(P => P.ProductTypeID == E.ProductTypeID && P.ProductID >= 1000 && (P.Purchased || (E.IsActive && P.IsActive && P.CanBePurchased))))
                                            {
                                                return false;
                                            }
                                        }

                                        return true;
                                    });

                                    if (ProductType == null || ProductType.ProductTypeID <= 0)
                                    {
                                        Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count - 1) + " -  No ProductType found matching name - " + val), Utils.LogType.Error);
                                        continue;
                                    }
                                    else
                                    {
                                        if(lordaliaCode.Contains("(Purchases)"))
                                            codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, -1, -1, -1, -1, ProductType.ProductTypeID, -1);
                                        else
                                            codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, -1, -1, ProductType.ProductTypeID, -1, -1, -1);

                                        codeInfo.GLAccount = account;
                                        codeInfo.GLAccountDescription = desc;
                                        codeInfo.GLAccountType = level;
                                        codeInfo.Name = lordaliaCode;
                                        codeInfo.GLType = rowFilter;
                                        codeInfo.ID = ProductType.ProductTypeID;
                                        // RowFilter 8 marks a product-type purchase mapping. Sales
                                        // get 7 when IsTypeNonAccommodation is false and 6 when it
                                        // is true.
                                        if (lordaliaCode.Contains("(Purchases)"))
                                            codeInfo.RowFilter = 8;
                                        else if (!SdlCache.IsTypeNonAccommodation(ProductType.ProductTypeID))
                                            codeInfo.RowFilter = 7;
                                        else
                                            codeInfo.RowFilter = 6;

                                        // Product types and sub-categories also compare RowFilter.
                                        // This lets a sale mapping and a purchase mapping for the
                                        // same ID both be kept.
                                        if (!AllRows.Any(G => G.GLType == codeInfo.GLType && G.RowFilter == codeInfo.RowFilter && G.ID == codeInfo.ID))
                                            AllRows.Add(codeInfo);
                                    }
                                    break;
                                #endregion
                                case 6: //Sub-Categories
                                    #region SubCategories
                                    lordaliaCode = val;
                                    if (val.Contains("(Purchases)"))
                                        val = val.Replace("(Purchases)", string.Empty).Trim();
                                    // This case trims val even without the suffix, unlike the
                                    // product-type case.
                                    val = val.Trim();

                                    // Sub-categories use the same qualifying-product test as
                                    // product types, but link products through SubCategoryID.
                                    SubCategory SubCategory = SdlCache.SubCategories.Find(E =>
                                    {
                                        if (E.Name != val)
                                            return false;

                                        if (!lordaliaCode.Contains("(Purchases)"))
                                        {
                                            if (!Products.Any(P => P.SubCategoryID == E.SubCategoryID && (P.TransExist || (E.IsActive && P.IsActive && !P.NeverSold))))
                                            {
                                                return false;
                                            }
                                        }

                                        if (lordaliaCode.Contains("(Purchases)"))
                                        {
                                            if (!Products.Any(P => P.SubCategoryID == E.SubCategoryID && P.ProductID >= 1000 && (P.Purchased || (E.IsActive && P.IsActive && P.CanBePurchased))))
                                            {
                                                return false;
                                            }
                                        }
                                        return true;
                                    });

                                    if (SubCategory == null || SubCategory.SubCategoryID <= 0)
                                    {
                                        Utils.WriteLog(new Exception("Could not import GlCode " + rowIndex + " of " + (vTbl.Rows.Count - 1) + " -  No SubCategory found matching name - " + val), Utils.LogType.Error);
                                        continue;
                                    }
                                    else
                                    {
                                        if (lordaliaCode.Contains("(Purchases)"))
                                            codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, -1, -1, -1, -1, -1, SubCategory.SubCategoryID);
                                        else
                                            codeInfo = GlCodesWeb.GetCodeInfo(-1, -1, -1, -1, -1, -1, SubCategory.SubCategoryID, -1, -1);

                                        codeInfo.GLAccount = account;
                                        codeInfo.GLAccountDescription = desc;
                                        codeInfo.GLAccountType = level;
                                        codeInfo.Name = lordaliaCode;
                                        codeInfo.GLType = rowFilter;
                                        // CategoryID records the parent product type of the
                                        // sub-category row.
                                        codeInfo.CategoryID = SubCategory.ProductTypeID;
                                        codeInfo.ID = SubCategory.SubCategoryID;
                                        // RowFilter 10 marks sub-category purchases and 9
                                        // sub-category sales, with no accommodation split here.
                                        if (lordaliaCode.Contains("(Purchases)"))
                                            codeInfo.RowFilter = 10;
                                        else
                                            codeInfo.RowFilter = 9;

                                        if (!AllRows.Any(G => G.GLType == codeInfo.GLType && G.RowFilter == codeInfo.RowFilter && G.ID == codeInfo.ID))
                                            AllRows.Add(codeInfo);
                                    }
                                    break;
                                    #endregion
                            }
                        }
                        catch (Exception e)
                        {
                            // Row errors, such as a kind column that is not numeric, are logged,
                            // and the next row is tried.
                            Utils.WriteLog(e, Utils.LogType.Error);
                        }
                    }

                    // Existing table rows are merged in only when the sheet produced at least one
                    // row. Sheet rows win over table rows with the same GLType, RowFilter and ID,
                    // and the result is then re-sorted.
                    if (!SdlCache.ListIsNullOrEmpty(AllRows))
                    {
                        // Existing rows from TableData are appended after the sheet rows, unless a
                        // sheet row already has the same GLType, RowFilter and ID.
                        for (int j = 0; j < GlCodesWeb.TableData.Count; j++)
                        {
                            if (!AllRows.Any(G => G.GLType == GlCodesWeb.TableData[j].GLType && G.RowFilter == GlCodesWeb.TableData[j].RowFilter && G.ID == GlCodesWeb.TableData[j].ID))
                            {
                                AllRows.Add(GlCodesWeb.TableData[j]);
                            }
                        }

                        // DoSort returns the ordered list, which replaces AllRows.
                        AllRows = SdlGLCodesWeb.DoSort(AllRows);
                    }
                }
                
            }
            catch (Exception e)
            {
                // Load failures are logged. The object is then returned with TableData unchanged
                // unless rows were already collected.
                Utils.WriteLog(e, Utils.LogType.Error);
            }

            // A sheet that gave no row, or failed early, leaves TableData unchanged.
            if (!SdlCache.ListIsNullOrEmpty(AllRows))
                GlCodesWeb.TableData = AllRows;

            return GlCodesWeb;
        }

        /// <summary>
        /// Null gives an empty string, so every caller can test with string.IsNullOrEmpty and never
        /// needs a null check.
        /// </summary>
        private static string getValue(object pObject)
        {
            // import stores every cell as a string, so for table values ToString returns the same
            // text.
            if (pObject != null)
                return pObject.ToString();

            return "";
        }
        /// <summary>
        /// Copies a rectangular sheet range into a DataTable with one string column per range
        /// column. The caller fixes the width: 83 for contacts, 17 for companies, 15 for products
        /// and 14 for GL codes. Cells beyond that width are never read.
        /// </summary>
        private static DataTable import(IXLRange pRange)
        {
            // Columns added by name alone default to the string type in a DataTable, so every
            // value is held as text.
            DataTable table = new DataTable();

            int i = 1;
            // One table column is added per range column, so the table's width always equals the
            // width the caller asked for.
            foreach (var column in pRange.Columns())
            {
                // Columns are named "1", "2", …, but every caller reads by position through
                // ItemArray, so the names carry no meaning.
                table.Columns.Add(i.ToString());
                i++;
            }

            int j;
            // Rows are appended in sheet order, which keeps each table index equal to its row's
            // position in the range minus one.
            foreach (var row in pRange.Rows())
            {
                // The header row is copied too; every import starts at row 1 to skip it.
                table.Rows.Add();
                // j restarts at 0 for each row, so cell positions line up with column indexes.
                j = 0;

                foreach (var cell in row.Cells())
                {
                    // Every cell is stored as text, so numbers and dates reach the callers as
                    // strings in the machine's culture. All later parsing works on that text.
                    table.Rows[table.Rows.Count - 1][j] = cell.Value.ToString();
                    j++;
                }
            }
            return table;
        }
        /// <summary>
        /// Converts the arrival and departure cells into dates for the contact import. Null gives
        /// DateTime.MinValue. Text such as "2021-04-03" has "2" at index 2, so it is not split and
        /// goes to DateTime.Parse.
        /// </summary>
        private static DateTime getDateValue(object pObject)
        {
            if (pObject == null)
                return DateTime.MinValue;

            string vValue = pObject.ToString();

            // Only a "dd/mm/yyyy" or "dd-mm-yyyy" shape is split by hand, so "03/04/2021" becomes
            // 3 April 2021 whatever the machine culture. Any other text goes to DateTime.Parse
            // under the current culture. A string shorter than three characters throws from
            // Substring, and a day-first string shorter than ten characters throws when the year
            // is read.
            if (vValue.Substring(2, 1) == "/" || vValue.Substring(2, 1) == "-")
            {
                // For "15-06-2022", DD is 15, MM is 6 and YYYY is 2022. A non-digit in those
                // positions makes Convert.ToInt32 throw.
                int DD = Convert.ToInt32(vValue.Substring(0, 2));
                int MM = Convert.ToInt32(vValue.Substring(3, 2));
                int YYYY = Convert.ToInt32(vValue.Substring(6, 4));

                // An impossible date such as "31/02/2022" makes the DateTime constructor throw,
                // and the contact import catches that as a reservation failure.
                return new DateTime(YYYY, MM, DD);

            }

            return DateTime.Parse(vValue);
        }

        private struct RevenueStruct
        {
            public int RevenueID;
            public DateTime RevenueDate;
            public decimal[] ConfirmedAmounts;
            public decimal[] ProvisionalAmounts;
        }
        #endregion

    }
}
