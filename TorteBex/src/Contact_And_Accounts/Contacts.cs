using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorteBex;
using System.Data.SqlClient;
using System.Data;
using BelraBex;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml.XPath;
using ClosedXML.Excel;
using System.Linq.Expressions;
using DatabaseHandlers;

namespace TorteBex.Contact_And_Accounts
{
    /// <summary>
    /// This class is responsible for generating the Contacts report.
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// Column position counter.
        /// </summary>
        private int mCol = 1;
        /// <summary>
        /// Row position counter.
        /// </summary>
        private int mRow = 1;
        /// <summary>
        /// Where string variable will determine the statement which will be appendend after the Where clause of the SQL statement. 
        /// This statement will be responsible for filtering the selection
        /// </summary>
        private string mWhereStr;
        /// <summary>
        /// Join string variable holds the additional joins which will be appended after the FROM clause of the SQL statement.
        /// </summary>
        private string mJoinStr;
        /// <summary>
        /// Boolean to determine if Date filter has been added to the end of the Where functionality.
        /// </summary>
        private bool mDoDates;
        /// <summary>
        /// Used to assist which start date has been selected from users.
        /// </summary>
        private DateTime mStartDate;
        /// <summary>
        /// Used to assist which end date has been selected from users.
        /// </summary>
        private DateTime mEndDate;
        /// <summary>
        /// Excel view of the report.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// Description lines of the report.
        /// </summary>
        private List<string> description = new List<string>();

        /// <summary>
        /// Empty constructor;
        /// </summary>
        public Contacts()
        {
            // This replaces the shared static builder that the static NewTextCell also uses.
            mBuilder = new ReportBuilder();
            mDoDates = false; //Dates are only used once an arrival or departure filter has been selected.
        }

        /// <summary>
        /// 1. This function creates a report class object.
        /// 2. This function creates a sections object for that report.
        /// 3. This function adds sections list of columns to the report.
        /// 4. This function creates a list of data rows using SQL query and storing retreived data into list of rows.
        /// 5. Then this function returns the created report with all the up to date data.
        /// </summary>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <param name="pParams"></param>
        /// <returns></returns>
        public Report GetContactsReport(DateTime pStartDate, DateTime pEndDate, ContactReportModel pParams)
        {
            List<string> lDescription = new List<string>();
            lDescription.Add("This report generates a list of contacts and gives the user the option of specifying which contact type the report should display (eg.companies/agents/employees), if not all.");
            lDescription.Add("To only show contacts from a specific country, user is given the option of specifying which countries contacts to display.");
            lDescription.Add("The option is given for users to only display contacts where the arrival or departure dates fall between the user specified time period.");
            lDescription.Add("The contacts are listed in numerical order according to the contact IDs.");
            Report.Section section;

            //Start of Date Logic
            if (pParams.ArrivalRadioButton || pParams.DepartureRadioButton) //Begin if statement for date handling. Execute only if either 'ArrivalRadioButton' or 'DepartureRadioButton' is selected.
            {
                // This flag makes SetSqlSuffix add the reservation joins and the date condition.
                mDoDates = true; // Set this variable to true if either 'ArrivalRadioButton'or 'DepartureRadioButton' is selected.
                mStartDate = pStartDate.Date; //Assigning the usre selected start date to the mStartDate variable for use in SQL query.
                // The end date covers the whole selected day. For example, 14/03 10:30 becomes
                // 14/03 00:00 + 1 day - 1 second = 14/03 23:59:59.
                mEndDate = pEndDate.Date.AddDays(1).AddSeconds(-1); //Assigning the user selected end date (with user selected time and assigning 1 day in advance and removing 1 seconds from it) to the mEndDate variable for use in SQL query.
            } //End of if statement.
            else //If both radio buttons are not selected.
            {
                // Without a date filter these values only appear in the report header, because
                // SetSqlSuffix adds no reservation joins or date condition.
                mDoDates = false; //Clearing the flag an earlier dated report on this instance set.
                mStartDate = DateTime.Now; //Assigning the current date variable to the mStartDate for use in SQL query.
                mEndDate = DateTime.Now; //Assigning the current date variable to the mEndDate for use in SQL query.
            } //End of else statement.
            //End of Date Logic

            Report lRpt = new Report("Contacts", new List<string>(), lDescription, mStartDate, mEndDate, true); //Creation of report containing the report name, start & end date and an array of description. This report will be later populated with data and thereon displayed.
            section = mBuilder.NewSection(); //Begin creation of section for Report.
            section.Columns.AddRange(MakeColumns()); // Adding columns to the report sections "Columns" field.
            section.Rows.AddRange(LoadData(pParams)); //Loading data passing through the parameters neccessary for the SQL query.
            lRpt.AddSection(section); //Then adding the section object to the report.

            return lRpt; //Returning the whole report constructed.
        } //End of 'GetContactsReport()' function.

        #region Report Creation Functions

        /// <summary>
        /// This function is creating a list of columns with it's widths.
        /// </summary>
        /// <returns></returns>
        private List<Report.Column> MakeColumns()
        {
            List<Report.Column> lCols = new List<Report.Column>(); //Creation of empty list of columns assigned to the 'lCols' variable.

            // Every column is sticky. The widths set here are the display widths of each column.
            Report.Column col = mBuilder.NewColumn("Contact ID", true, false, "", "", 0, 0, 75, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Title", true, false, "", "", 0, 0, 50, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("First Name", true, false, "", "", 0, 0, 135, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Last Name", true, false, "", "", 0, 0, 135, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Anniversary", true, false, "", "", 0, 0, 125, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Birthday", true, false, "", "", 0, 0, 125, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Email Address", true, false, "", "", 0, 0, 300, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Work Tel. No.", true, false, "", "", 0, 0, 135, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Work Fax. No.", true, false, "", "", 0, 0, 135, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Work Address", true, false, "", "", 0, 0, 250, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Mobile", true, false, "", "", 0, 0, 135, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Special Requirement", true, false, "", "", 0, 0, 500, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Company Name", true, false, "", "", 0, 0, 200, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Contact Type", true, false, "", "", 0, 0, 150, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Nationality", true, false, "", "", 0, 0, 200, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Residential Country", true, false, "", "", 0, 0, 200, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Residential Province", true, false, "", "", 0, 0, 200, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Residential City", true, false, "", "", 0, 0, 200, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Visits", true, false, "", "", 0, 0, 50, 0, ReportBuilder.HorizontalAlignment.center); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Date Created", true, false, "", "", 0, 0, 125, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("ID Number", true, false, "", "", 0, 0, 150, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Passport", true, false, "", "", 0, 0, 150, 0, ReportBuilder.HorizontalAlignment.left); col.Style.Sticky = true; lCols.Add(col);
            col = mBuilder.NewColumn("Guest Consent", true, false, "", "", 0, 0, 100, 0, ReportBuilder.HorizontalAlignment.center); col.Style.Sticky = true; lCols.Add(col);

            return lCols; //Returning 'lCols'.
        } //End of 'MakeColumns()' function.

        /// <summary>
        /// This function loads the SQL query results and converts every data row into a report row.
        /// </summary>
        /// <param name="pParams">'ContactReportModel' object holding all the selected parameters by user.</param>
        /// <returns></returns>
        private List<Report.Row> LoadData(ContactReportModel pParams)
        {
            List<Report.Row> lRows = new List<Report.Row>();

            SetSqlSuffix(pParams);
            // SetSqlSuffix must run before GetSQLData because it builds mWhereStr and mJoinStr,
            // which the query text concatenates.
            foreach (DataRow row in GetSQLData(pParams).Rows)
            {
                // Rows carry no entity link (-1, None) and have a fixed height of 30.
                Report.Row lRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, false, false, "", "", 0, 30);
                // The contact ID is read as a number, and the remaining cells are read as text.
                lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetId(row[0]).ToString(), ReportBuilder.HorizontalAlignment.left));
                for (int i = 1; i <= 3; i++) //Title, first name and last name.
                {
                    lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetString(row[i]), ReportBuilder.HorizontalAlignment.left));
                }
                lRow.Cells.Add(NewTextCell(FormatDate(row[4]), ReportBuilder.HorizontalAlignment.left)); //Anniversary
                lRow.Cells.Add(NewTextCell(FormatDate(row[5]), ReportBuilder.HorizontalAlignment.left)); //Birthday
                for (int i = 6; i <= 13; i++) //Email address up to contact type.
                {
                    lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetString(row[i]), ReportBuilder.HorizontalAlignment.left));
                }
                // The result set's column order differs from the display order. Indexes 16, 17 and
                // 18 (home country, province, city) and 19 (visits) are shown before index 15
                // (date created). The marker text must match the stored value exactly, spacing
                // included, which is why province and city use "< Unspecified >" while nationality
                // and country use "<Unspecified>".
                lRow.Cells.Add(NewTextCell(SkipUnspecified(row[14], "<Unspecified>"), ReportBuilder.HorizontalAlignment.left)); //Nationality
                lRow.Cells.Add(NewTextCell(SkipUnspecified(row[16], "<Unspecified>"), ReportBuilder.HorizontalAlignment.left)); //Residential country
                lRow.Cells.Add(NewTextCell(SkipUnspecified(row[17], "< Unspecified >"), ReportBuilder.HorizontalAlignment.left)); //Residential province
                lRow.Cells.Add(NewTextCell(SkipUnspecified(row[18], "< Unspecified >"), ReportBuilder.HorizontalAlignment.left)); //Residential city
                lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetString(row[19]), ReportBuilder.HorizontalAlignment.center)); //Visits
                // Index 15 is the date created, placed after visits to follow the column list in
                // MakeColumns.
                lRow.Cells.Add(NewTextCell(FormatDate(row[15]), ReportBuilder.HorizontalAlignment.left)); //Date created
                lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetString(row[20]), ReportBuilder.HorizontalAlignment.left)); //ID number
                lRow.Cells.Add(NewTextCell(SBase.Utils.SQLObjectGetString(row[21]), ReportBuilder.HorizontalAlignment.left)); //Passport
                // Guest consent is shown as "Yes" or "No" rather than as a raw boolean.
                lRow.Cells.Add(NewTextCell(SBase.Utils.SQLGetObjectBoolean(row[22]) ? "Yes" : "No", ReportBuilder.HorizontalAlignment.center)); //Guest consent
                lRows.Add(lRow);
            }
            return lRows;
        }

        /// <summary>
        /// Creates a report cell holding the given text.
        /// </summary>
        private static Report.Cell NewTextCell(string pText, ReportBuilder.HorizontalAlignment pAlignment)
        {
            return mBuilder.NewCell(pText, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, 0, pAlignment, "General");
        }

        /// <summary>
        /// Formats a date value as dd/MM/yyyy, or returns an empty string when no date is set.
        /// </summary>
        private static string FormatDate(object pValue)
        {
            DateTime lDate = SBase.Utils.SQLObjectGetDateTime(pValue);
            // SqlDateTime.MinValue (1 Jan 1753) is treated as "no date" and shown as an empty
            // cell. The cast to SqlDateTime throws for a DateTime earlier than that.
            if ((SqlDateTime)lDate == SqlDateTime.MinValue)
            {
                return "";
            }
            return lDate.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Returns the text value, or an empty string when it equals the given unspecified marker.
        /// </summary>
        private static string SkipUnspecified(object pValue, string pUnspecified)
        {
            string lText = SBase.Utils.SQLObjectGetString(pValue);
            // The comparison is ordinal and case-sensitive, so only an exact marker is blanked.
            return lText.Equals(pUnspecified) ? "" : lText;
        }

        /// <summary>
        /// This function is responsible for executing the SQL statement and retrieving the result set for the Contacts Report.
        /// </summary>
        /// <param name="pParams">This 'ContactReportModel' object is a structure holding all the information of the users selections and is used construct the correct SQL statement bacjed on what he selected.</param>
        /// <returns>Returns the data returned from the SQL statement in a datatable.</returns>
        private DataTable GetSQLData(ContactReportModel pParams)
        {
            DataTable lTable = null;
            try
            {
                // The GROUP BY key is first name, last name, email, cell number, nationality, home
                // country and guest consent. Contacts that share all of these collapse into one
                // report row showing the MAX ContactID and the MAX of the other columns. The date
                // filter's joins yield one row per matching reservation, and the same grouping
                // folds those back into a single contact row. Any non-aggregated column in the
                // SELECT must match a GROUP BY expression exactly, as the ISNULL(...) columns and
                // GuestConsent do. Rows are ordered by first and then last name. The "Visits"
                // subquery counts active, non-no-show reservations for the grouped MAX ContactID
                // only, whatever venue or date filter is applied. The INNER JOIN on titles drops
                // contacts whose TitleID has no title row.
                string lSql = "SELECT " +
                           "MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID), " +
                           "MAX(" + GarletorCache.GetSharedTableName("GarletorTitles") + ".Name), " +
                           "MAX(Firstname) AS Firstname, " +
                           "ISNULL(Lastname, '') AS Lastname, " +
                           "MAX(AnniversaryDate), " +
                           "MAX(Birthdate), " +
                           "ISNULL(EmailAddress, '') AS EmailAddress, " +
                           "MAX(TelNumberWork), " +
                           "MAX(FaxNumberWork), " +
                           "MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".AddressWorkAddress), " +
                           "ISNULL(TelNumberCell, '') AS TelNumberCell, " +
                           "MAX(Comment), " +
                           "(SELECT TOP 1 Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".AccountID)), " +
                           "(SELECT TOP 1 Name FROM " + GarletorCache.GetSharedTableName("GarletorContactTypes") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("GarletorContactTypes") + ".ContactTypeID = MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID)), " +
                           "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SlCountries") + ".[Name] FROM " + GarletorCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SlCountries") + ".CountryID = SdContacts.CountryID), " + //Nationality
                           "MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".DateCreated), " +
                           "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SlCountries") + ".[Name] FROM " + GarletorCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SlCountries") + ".CountryID = SdContacts.AddressHomeCntryID)," +
                           "MAX(AddressHomeProv)," +
                           "MAX(AddressHomeCity)," +
                           "(SELECT COUNT(*) FROM SxReservationContacts (NOLOCK) WHERE SxReservationContacts.ContactID=MAX(" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID) AND SxReservationContacts.ReservationID IN (SELECT ReservationID FROM SdReservations (NOLOCK) WHERE SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND NoShow=" + DatabaseHandler.SQLBoolean(false) + "))," +//Visits
                           "MAX(IDNo), " +
                           "MAX(PassportNo), " +
                           "GuestConsent " +
                           "FROM " + GarletorCache.GetSharedTableName("SdContacts") + " INNER JOIN " + GarletorCache.GetSharedTableName("GarletorTitles") + " (NOLOCK) ON " + GarletorCache.GetSharedTableName("GarletorTitles") + ".TitleID=" + GarletorCache.GetSharedTableName("SdContacts") + ".TitleID " + mJoinStr +
                           " WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".IsActive=" + DatabaseHandler.SQLBoolean(true) + mWhereStr + " " +
                           "GROUP BY ISNULL(Firstname, ''), ISNULL(Lastname, ''), ISNULL(EmailAddress, ''), ISNULL(TelNumberCell, ''),  SdContacts.CountryID, SdContacts.AddressHomeCntryID, GuestConsent " +
                           "ORDER BY Firstname, Lastname ";

                //Creation of a list of DBParam.
                List<BelraBex.Structs.DBParam> lParams = new List<BelraBex.Structs.DBParam>();
                //Checking to see of the user selected dates or not.
                if (this.mStartDate != SqlDateTime.MinValue.Value && this.mEndDate != SqlDateTime.MinValue.Value)
                {
                    // Re-normalising the end date keeps repeated calls stable. A value of 14/03
                    // 23:59:59 becomes 14/03 + 1 day - 1 second, which is again 14/03 23:59:59.
                    // Without the date filter both dates hold DateTime.Now, which is never
                    // SqlDateTime.MinValue, so these parameters are still added. The WHERE text
                    // only references them when mDoDates is set.
                    mEndDate = mEndDate.Date.AddDays(1).AddSeconds(-1); //Reset the mEndData so if it was already adjusted by this function it will not mess up regarding 23h59m59 estimation.
                    //Setting the date parameters used by the SQL statement.
                        //The first parameter that must be loaded is start date.
                    BelraBex.Structs.DBParam lParam = new BelraBex.Structs.DBParam();
                    lParam.Name = "@StartDate";
                    lParam.DBType = DbType.DateTime;
                    lParam.Value = mStartDate.Date;
                    lParams.Add(lParam);
                        //Then the end date will be added to the loaded parameters.
                    lParam = new BelraBex.Structs.DBParam(); 
                    lParam.Name = "@EndDate";
                    lParam.DBType = DbType.DateTime;
                    lParam.Value = this.mEndDate;
                    lParams.Add(lParam);
                } //End of if statement.
                // These parameters are added under the same condition SetSqlSuffix uses to
                // reference @ProvinceName and @CityName. The two checks must stay in step, or the
                // query will reference an undeclared parameter.
                if (pParams.ProvinceID >= 0)
                {
                    BelraBex.Structs.DBParam lProvinceParam = new BelraBex.Structs.DBParam();
                    lProvinceParam.Name = "@ProvinceName";
                    lProvinceParam.DBType = DbType.String;
                    // A null name becomes an empty string. Because it is used with LIKE, any % or
                    // _ in the name acts as a wildcard, and without them the match is exact.
                    lProvinceParam.Value = pParams.ProvinceName ?? "";
                    lParams.Add(lProvinceParam);
                }
                if (pParams.CityID >= 0)
                {
                    BelraBex.Structs.DBParam lCityParam = new BelraBex.Structs.DBParam();
                    lCityParam.Name = "@CityName";
                    lCityParam.DBType = DbType.String;
                    lCityParam.Value = pParams.CityName ?? "";
                    lParams.Add(lCityParam);
                }

                // The parameter list may be empty, which happens when no province or city is
                // chosen and the date check does not pass.
                DataSet lDs = HelperClass.GetDataSet2(lSql, lParams); //Executing the SQL statement in order to gather data.
                lTable = HelperClass.GetDataSetTable(lDs); // Returning the data into a datatable to be used by the 'LoadData()' function parent function.
            } //End of try statement.
            catch (Exception lException)
            {
                // The original exception is kept as InnerException, so its stack trace survives.
                throw new Exception(lException.Message, lException); //Throws Exception if an Exception is thrown during query execution.
            } //End of Catch Statment.
            return lTable; //Return results in a datatable.
        } //End of 'GetSQLData()' function.
        #endregion
        /// <summary>
        /// This function constructs the end of the WHERE statement in the SQL statement.
        /// This function is solely responsible for setting all the filter parameters on the extended WHERE statement.
        /// </summary>
        /// <param name="pParams">This 'ContactReportModel' object is a structure holding all the information of the users selections and is used construct the correct SQL statement bacjed on what he selected.</param>
        private void SetSqlSuffix(ContactReportModel pParams)
        {
            // mWhereStr and mJoinStr are rebuilt from scratch on every call, so filters and joins
            // from an earlier run do not accumulate. Contact 1 and contacts with the last name
            // 'Out of Service' are always excluded.
            mJoinStr = "";
            mWhereStr = " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID != " + 1.ToString() + " AND ISNULL(" + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname, '') != 'Out of Service'";
            if (mDoDates == true) //Again, see if the mDoDate variable has been set to TRUE. This will indicate to the program to use the dates in the query.
            {
                // The joins restrict the report to contacts with at least one active reservation
                // at the active venue.
                mJoinStr = " INNER JOIN SxReservationContacts ON SxReservationContacts.ContactID = " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID INNER JOIN SdReservations ON SdReservations.ReservationID = SxReservationContacts.ReservationID";
                mWhereStr = mWhereStr + " AND SdReservations.IsActive = " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.VenueID = " + GarletorCache.ActiveVenue.VenueID;
                if (pParams.ArrivalRadioButton == true) //Also check if ArrivalRadioButton has been 'checked' ot not.
                {
                    // Both bounds are inclusive. With an end date of 14/03 23:59:59, arrivals at
                    // any time on 14/03 still match.
                    mWhereStr = mWhereStr + " AND SdReservations.DateArrival >= @StartDate AND SdReservations.DateArrival <= @EndDate"; //Setting dates to filter on Arrival dates.
                }
                else //If the DepartureRadioButton has been 'checked'.
                {
                    mWhereStr = mWhereStr + " AND SdReservations.DateDepart >= @StartDate AND SdReservations.DateDepart <= @EndDate"; //Setting dates to filter on Departure dates.
                }
            }
            if (pParams.ContactText1ID > 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactText1ID = " + pParams.ContactText1ID;
            }
            if (pParams.ContactText2ID > 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactText2ID	 = " + pParams.ContactText2ID;
            }
            if (pParams.ClassID > 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID IN (SELECT ContactID FROM " + GarletorCache.GetSharedTableName("SxContactProfileInstance") + " (NOLOCK) WHERE ";
                // A positive InstanceID filters on that one profile instance. A negative one means
                // every instance of the class, joined into an OR chain such as "ProfileInstanceID
                // = 4 OR ProfileInstanceID = 9"; a class with no instances matches no contact (-1).
                if (pParams.InstanceID > 0)
                {
                    mWhereStr = mWhereStr + "ProfileInstanceID = " + pParams.InstanceID;
                }
                else if (pParams.InstanceID < 0)
                {
                    List<BelraBex.GarletorProfiles.profileInstance> lInstances = new List<BelraBex.GarletorProfiles.profileInstance>();
                    BelraBex.GarletorProfiles.LoadInstances(pParams.ClassID, ref lInstances);
                    mWhereStr = mWhereStr + "ProfileInstanceID = " + (lInstances.Count > 0 ? lInstances[0].mID : -1);
                    for (int i = 1; i < lInstances.Count; i++)
                    {
                        mWhereStr = mWhereStr + " OR ProfileInstanceID = " + lInstances[i].mID;
                    }
                }
                mWhereStr = mWhereStr + ")";
            }
            // A negative ID means "no filter", so 0 is still applied as a real filter value. The
            // same rule holds for nationality, province and city.
            if (pParams.CountryID >= 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".AddressHomeCntryID = " + pParams.CountryID;
            }
            if (pParams.NationalityID >= 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".CountryID = " + pParams.NationalityID;
            }
            if (pParams.ProvinceID >= 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".AddressHomeProv LIKE @ProvinceName";
            }
            if (pParams.CityID >= 0)
            {
                mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".AddressHomeCity LIKE @CityName";
            }
            // The blacklist box narrows to red-flagged contacts only. Leaving it unticked does not
            // exclude them.
            if (pParams.checkBoxBL == true)
            {
                mWhereStr = mWhereStr + " AND RedFlag = " + DatabaseHandler.SQLBoolean(true);
            }
            // Contact types are filtered only when at least one box is ticked, and with none
            // ticked every type is listed. Each unticked box excludes its ContactTypeID (customer
            // 1, employee 2, travel agent 3, tour operator 4, company 5, other 6, PCO 8,
            // international tour operator 10). Type IDs not listed here are never excluded.
            if (pParams.CustomerCheckBox || pParams.EmployeeCheckBox || pParams.TravelAgentCheckBox || pParams.TourOperatorCheckBox || pParams.IntTourOperatorCheckBox || pParams.CompanyCheckBox || pParams.OtherCheckBox || pParams.PCOCheckBox)
            {
                if (pParams.CustomerCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 1;
                }
                if (pParams.EmployeeCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 2;
                }
                if (pParams.TravelAgentCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 3;
                }
                if (pParams.TourOperatorCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 4;
                }
                if (pParams.IntTourOperatorCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 10;
                }
                if (pParams.CompanyCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 5;
                }
                if (pParams.OtherCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 6;
                }
                if (pParams.PCOCheckBox == false)
                {
                    mWhereStr = mWhereStr + " AND " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactTypeID <> " + 8;
                }
            }
        }

        /// <summary>
        /// The builder is static and shared by all instances, and each constructor call replaces
        /// it.
        /// </summary>
        public static ReportBuilder mBuilder = new ReportBuilder();
        /// <summary>
        /// This structure holds all the selections made by the user on the Contact report form.
        /// This modal will be used construct the correct SQL statement that will be run, based on users parameters.
        /// </summary>
        public struct ContactReportModel
        {
            /// <summary>
            /// This boolean variable represents the state of the 'Customer Check-Box' on the Contact report form.
            /// </summary>
            public bool CustomerCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Employee Check-Box' on the Contact report form.
            /// </summary>
            public bool EmployeeCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Country Check-Box' on the Contact report form.
            /// </summary>
            public bool CountryCheckBox;
            /// <summary>
            /// This integer represents the users selection of the country combo-box.
            /// </summary>
            public int CountryID;
            /// <summary>
            /// This boolean variable represents the state of the 'Arrival Radio Button' on the Contact report form.
            /// </summary>
            public bool ArrivalRadioButton;
            /// <summary>
            /// This boolean variable represents the state of the 'Departure Radio Button' on the Contact report form.
            /// </summary>
            public bool DepartureRadioButton;
            /// <summary>
            /// This boolean variable represents the state of the 'Pay Resp. Radio Button' on the Contact report form.
            /// </summary>
            public bool PayRespRadioButton;
            /// <summary>
            /// This boolean variable represents the state of the 'Booked By Radio Button' on the Contact report form.
            /// </summary>
            public bool BookedByRadioButton;
            /// <summary>
            /// This boolean variable represents the state of the 'Travel Agent Check-Box' on the Contact report form.
            /// </summary>
            public bool TravelAgentCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Tour Operator Check-Box' on the Contact report form.
            /// </summary>
            public bool TourOperatorCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Int. Tour Operator Check-Box' on the Contact report form.
            /// </summary>
            public bool IntTourOperatorCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Company Check-Box' on the Contact report form.
            /// </summary>
            public bool CompanyCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Other Check-Box' on the Contact report form.
            /// </summary>
            public bool OtherCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'PCO Check-Box' on the Contact report form.
            /// </summary>
            public bool PCOCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Supplier Check-Box' on the Contact report form.
            /// </summary>
            public bool SupplierCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Internet Channel Check-Box' on the Contact report form.
            /// </summary>
            public bool InternetChannelCheckBox;
            /// <summary>
            /// This boolean variable represents the state of the 'Reservation Check-Box' on the Contact report form.
            /// </summary>
            public bool ReservationCheckBox;
            /// <summary>
            /// This integer represents the users selection on the Text 1 User Selectable Combo-Box.
            /// </summary>
            public int ContactText1ID;
            /// <summary>
            /// This integer represents the users selection on the Text 2 User Selectable Combo-Box.
            /// </summary>
            public int ContactText2ID;
            /// <summary>
            /// This integer represents the users selection on the Instance User Selectable Combo-Box.
            /// </summary>
            public int InstanceID;
            /// <summary>
            /// This integer represents the users selection on which class he would like to view from the User Selectable Combo-Box.
            /// </summary>
            public int ClassID;
            /// <summary>
            /// This boolean variable represents the state of the 'Blacklisted Check-Box' on the Contact report form.
            /// </summary>
            public bool checkBoxBL;
            /// <summary>
            /// This integer represents the users selection on the Ppovince User Selectable Combo-Box.
            /// </summary>
            public int ProvinceID;
            /// <summary>
            /// This string represents the user selection of the Province field / combo-box.
            /// </summary>
            public string ProvinceName;
            /// <summary>
            /// This integer represents the users selection.
            /// </summary>
            public int CityID;
            /// <summary>
            /// This string represents the user selection of the City field / combo-box.
            /// </summary>
            public string CityName;
            /// <summary>
            /// This integer represents the users selection of the nationality combo-box.
            /// </summary>
            public int NationalityID;
        }
    }
}
