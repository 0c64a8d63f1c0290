/*
 * Builds a spreadsheet listing the reservations in a date range, then hands it to the report
 * converter. ReservationExportReport sets up the descriptions and a fresh sheet in the mExcelView
 * field, then calls doReport. doReport writes a styled header row, queries the matching
 * reservation ids, and writes one row per reservation. Each row holds the main contact, stay and
 * booking details, and up to two payments, followed by nine columns for each further contact. The
 * finished sheet goes to ReportConverter.Converter.ConvertFromExcel together with the header, the
 * descriptions and the caller's dates.
 */
using ClosedXML.Excel;
using DatabaseHandlers;
using SBase;
using TorteBex.ReportConverter;
using BelraBex;
using BelraBex.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace TorteBex.Reservations
{
	/// <summary>
	/// Holds its sheet in a field between the public entry point and doReport, so each report call
	/// must go through ReservationExportReport, which replaces the sheet before any row is written.
	/// </summary>
	public class ReservationExport
	{
		/// <summary>
		/// The sheet being built; it is assigned in ReservationExportReport and read throughout
		/// doReport and by the final conversion, so doReport depends on it being set first.
		/// </summary>
		private ClosedXML mExcelView;

		/// <summary>
		/// Entry point: pStartDate and pEndDate bound the filter chosen by the flags in
		/// pReservationByStruct, and both are treated as inclusive days. The returned Report
		/// carries the two description strings built here.
		/// </summary>
		public Report ReservationExportReport(DateTime pStartDate, DateTime pEndDate, ReservationByStruct pReservationByStruct)
		{
			List<string> descriptionsList = new List<string>();

			string reportName = "Reservation Export";
			descriptionsList.Add("This report selects all reservations that fall within the period selected and are related to reservations only. Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
			descriptionsList.Add(" This report only display the main contact on a reservation.");

			// A new sheet is created on every call, so a second export from the same instance
			// starts from an empty workbook rather than appending to the previous one.
			mExcelView = new ClosedXML("Reservation Export");
			return doReport(reportName, descriptionsList, pStartDate, pEndDate, pReservationByStruct);
		}

		/// <summary>
		/// Works in two passes over the sheet: row 1 gets one header cell per column along with
		/// that column's width, alignment and format, then each matching reservation fills one data
		/// row. The column order written in the data loop must match the header order exactly,
		/// because both are positional and driven by the same counter j.
		/// </summary>
		private Report doReport(string pHeader, List<string> pDescription, DateTime pStartDate, DateTime pEndDate, ReservationByStruct pReservationByStruct)
		{
			string sql = "";

			// i is the current sheet row and j the current column, both 1-based; every
			// setCellValue call advances j with j++, so inserting or removing a cell anywhere
			// shifts every column after it.
			int i = 1;
            int j = 1;
			try
			{
				mExcelView.setPageOrientation(false);
                

                // Row 1 is passed as the header row before any header cells are written.
                mExcelView.addRowToColumnHeadersRange(i);
                mExcelView.setRowFontBold(i);

                mExcelView.setRowFontBold(i);
				// Each header block sets the layout for column j and then writes its title with
				// j++, so the column settings always apply to the column that receives the title.
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 8);
				mExcelView.setCellValue(i, j++, "Title");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "First Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Last Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				// The phone columns get a text format here in the header pass, ahead of any data,
				// so the values written later are formatted as text.
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "Cell Number");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "Tel Number Home");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "Tel Number Work");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "Email Address");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "Nationality");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "Special Requirements");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 30);
				mExcelView.setCellValue(i, j++, "Reservation Remarks");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Postal Country");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Postal Province/State");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Postal City/Town");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "Postal Address");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Postal Code/Zip");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Residential Country");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Residential Province/State");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Residential City/Town");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Residential Address");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Residential Code/Zip");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 12);
				// Arrival and departure columns get a day/month/year format; the data loop writes
				// the DateTime values themselves into these columns rather than preformatted
				// strings.
				mExcelView.setColFormat(j, "dd/MM/yyyy");
				mExcelView.setCellValue(i, j++, "Arrival Date");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 12);
				mExcelView.setColFormat(j, "dd/MM/yyyy");
				mExcelView.setCellValue(i, j++, "Departure Date");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 10);
				mExcelView.setCellValue(i, j++, "Room Number");

                mExcelView.setRowFontBold(i);
				// The four occupancy count columns are centred, unlike the left-aligned text
				// columns around them.
				mExcelView.setColAlignment(j, HorizontalAlignment.Center);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Adult");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Center);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Child 1");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Center);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Child 2");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Center);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Child 3");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Booked By Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Booked By Contact First Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Booked By Contact Last Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Rate Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Accommodation Total");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Responsible");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Resp First Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Resp Last Name");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				// Payment columns come in two groups of three (type, capture date, amount), which
				// the data loop fills from the first two payment transactions or leaves blank.
				mExcelView.setCellValue(i, j++, "Payment Type 1");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Capture Date 1 ");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Amount 1");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Type 2");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Capture Date 2");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Payment Amount 2");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "Business Source");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "Status");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "ReservationText1");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "ReservationText2");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "ReservationText3");

                mExcelView.setRowFontBold(i);
				mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "ReservationText4");

                // From here the header repeats a nine-column block (title, names, three phones,
                // email, nationality, special requirements) for the 2nd to 5th guests, matching
                // the nine cells the data loop writes for each non-main contact.
                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "2nd Guest Title");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "2nd Guest First Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "2nd Guest Last Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "2nd Guest Cell Number");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "2nd Guest Tel Number Home");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "2nd Guest Tel Number Work");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "2nd Guest Email Address");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "2nd Guest Nationality");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "2nd Guest Special Requirements");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "3rd Guest Title");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "3rd Guest First Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "3rd Guest Last Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "3rd Guest Cell Number");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "3rd Guest Tel Number Home");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "3rd Guest Tel Number Work");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "3rd Guest Email Address");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "3rd Guest Nationality");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "3rd Guest Special Requirements");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "4th Guest Title");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "4th Guest First Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "4th Guest Last Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "4th Guest Cell Number");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "4th Guest Tel Number Home");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "4th Guest Tel Number Work");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "4th Guest Email Address");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "4th Guest Nationality");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "4th Guest Special Requirements");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 7);
				mExcelView.setCellValue(i, j++, "5th Guest Title");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "5th Guest First Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setCellValue(i, j++, "5th Guest Last Name");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "5th Guest Cell Number");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "5th Guest Tel Number Home");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 15);
				mExcelView.setColFormatText(j);
				mExcelView.setCellValue(i, j++, "5th Guest Tel Number Work");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "5th Guest Email Address");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "5th Guest Nationality");

                mExcelView.setRowFontBold(i);
                mExcelView.setColAlignment(j, HorizontalAlignment.Left);
				mExcelView.setColWidth(j, 20);
				mExcelView.setCellValue(i, j++, "5th Guest Special Requirements");


				// Column resets to 1 and the row moves to 2, so data starts directly under the
				// header.
				j = 1; i++;

                // Selects reservation ids only: active reservations whose status is anything other
                // than open. The boolean literal comes from DatabaseHandler.SQLBoolean rather than
                // being written inline. The date condition is appended below.
                sql = "SELECT  R.ReservationID " +
						"FROM SdReservations R " +
						"WHERE R.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND R.ReservationStatusID <> " + ((int) ResStatuses.open).ToString();

                // The flags are tested in order and only the first true one adds a date condition;
                // if none is set, no date filter is added and every active non-open reservation is
                // returned. All branches reuse @DateArrival as the range start and @DateDepart as
                // the range end, whichever date column they test.
                if (pReservationByStruct.Arrival)
                {
                    sql += " AND R.DateArrival>=@DateArrival AND R.DateArrival<=@DateDepart";
                }
                else if (pReservationByStruct.ArrivalAndStayOver)
                {
                    // Selects stays that overlap the range: departing after the start and arriving
                    // on or before the end. A guest who arrived before the range and is still
                    // staying during it is included, while one departing exactly at the start is
                    // not.
                    sql += " AND R.DateDepart>@DateArrival AND R.DateArrival<=@DateDepart";
                }
                else if (pReservationByStruct.Departure)
                {
                    sql += " AND R.DateDepart>=@DateArrival AND R.DateDepart<=@DateDepart";
                }
                else if (pReservationByStruct.Capture)
                {
                    // Filters on the creation timestamp instead of stay dates, using the same two
                    // parameters.
                    sql += " AND R.DateCreated>=@DateArrival AND R.DateCreated<=@DateDepart";
                }
                // Grouping by ReservationID yields each id once, so every reservation produces
                // exactly one sheet row.
                sql += " GROUP BY R.ReservationID";

				// Widens the end date to the last second of that day so the end day is inclusive
				// for columns that carry a time. An end date at midnight becomes 23:59:59 on the
				// same day; without this, reservations created later on the final day would be
				// dropped by the Capture filter.
				DateTime endDate = pEndDate.AddDays(1).AddSeconds(-1);
				List<DBParam> pms = new List<DBParam>();
				DBParam p = new DBParam();
				// Both parameters are reused in every filter branch; they are always added, even
				// when no date condition was appended.
				p.Name = "@DateArrival"; p.DBType = DbType.DateTime; p.Value = pStartDate; pms.Add(p);
				p = new DBParam();
				p.Name = "@DateDepart"; p.DBType = DbType.DateTime; p.Value = endDate; pms.Add(p);

                // If no table comes back, the loop is skipped and the sheet holds only the header
                // row.
                DataTable reservationIds = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, pms));
                if (reservationIds != null)
                {
                    foreach (DataRow row in reservationIds.Rows)
                    {
                        // j restarts at column 1 for each reservation while i keeps its value from
                        // the previous row, so rows are written one after another with no gaps.
                        j = 1;
                        int id = Utils.SQLObjectGetId(row[0]);
                        // The full reservation and its main contact are built from the id for
                        // every row; the query itself returned only ids.
                        SdhReservation res = new SdhReservation(id);
                        GarletorContact contact = new GarletorContact(res.ContactID);

                        // Find returns null when the contact's title ID has no match in the cache,
                        // which leaves the title cell empty.
                        mExcelView.setCellValue(i, j++, GarletorCache.LuLookupTitles.list.Find(T => T.ID == contact.TitleID)?.name);
                        mExcelView.setCellValue(i, j++, contact.Firstname);
                        mExcelView.setCellValue(i, j++, contact.Lastname);
                        mExcelView.setCellValue(i, j++, contact.TelNumberCell);
                        mExcelView.setCellValue(i, j++, contact.TelNumberHome);
                        mExcelView.setCellValue(i, j++, contact.TelNumberWork);
                        mExcelView.setCellValue(i, j++, contact.EmailAddress);
                        // Nationality is turned into text from the contact's country id through
                        // GarletorCache.
                        mExcelView.setCellValue(i, j++, GarletorCache.GetCountryString(contact.CountryID));
                        mExcelView.setCellValue(i, j++, contact.Comment);
                        // The Reservation Remarks column is filled from the reservation, not the
                        // contact; the nine cells around it come from the main contact.
                        mExcelView.setCellValue(i, j++, res.Remarks);
                        mExcelView.setCellValue(i, j++, contact.AddressPostalCntry);
                        mExcelView.setCellValue(i, j++, contact.AddressPostalProv);
                        mExcelView.setCellValue(i, j++, contact.AddressPostalCity);
                        mExcelView.setCellValue(i, j++, contact.AddressPostalAddress);
                        mExcelView.setCellValue(i, j++, contact.AddressPostalCode);
                        mExcelView.setCellValue(i, j++, contact.AddressHomeCntry);
                        mExcelView.setCellValue(i, j++, contact.AddressHomeProv);
                        mExcelView.setCellValue(i, j++, contact.AddressHomeCity);
                        mExcelView.setCellValue(i, j++, contact.AddressHomeAddress);
                        mExcelView.setCellValue(i, j++, contact.AddressHomeCode);

                        // Writes column 21 onward; the dates go in as DateTime values so the
                        // header's dd/MM/yyyy format applies.
                        mExcelView.setCellValue(i, j++, res.DateArrival);
                        mExcelView.setCellValue(i, j++, res.DateDeparture);
                        // The room is resolved through the product cache; like the title, a room
                        // missing from it leaves the cell empty.
                        mExcelView.setCellValue(i, j++, GarletorCache.Products.Find(P => P.ProductID == res.ProductID)?.Name);
                        mExcelView.setCellValue(i, j++, res.Adults);
                        mExcelView.setCellValue(i, j++, res.Child1);
                        mExcelView.setCellValue(i, j++, res.Child2);
                        mExcelView.setCellValue(i, j++, res.Child3);
                        // The Booked By account name and the payment-responsible account name
                        // (from AgentID, a few cells below) are each resolved by id through
                        // GarletorAccount.GetName, and the matching contact names through
                        // GarletorContact.
                        mExcelView.setCellValue(i, j++, GarletorAccount.GetName(res.OtherAccID));
                        mExcelView.setCellValue(i, j++, GarletorContact.GetFirstName(res.BookedByContactID));
                        mExcelView.setCellValue(i, j++, GarletorContact.GetLastName(res.BookedByContactID));
                        mExcelView.setCellValue(i, j++, SdhRateNames.GetRateName(res.RateNameID));
                        mExcelView.setCellValue(i, j++, res.AccommodationTotal);
                        mExcelView.setCellValue(i, j++, GarletorAccount.GetName(res.AgentID));
                        mExcelView.setCellValue(i, j++, GarletorContact.GetFirstName(res.PaymentContactID));
                        mExcelView.setCellValue(i, j++, GarletorContact.GetLastName(res.PaymentContactID));

                        // Payments fill columns 36 to 41: up to two transactions, taken by their
                        // position in the returned list, three cells each.
                        List<SdhTransaction> trans = SdhTransaction.getAllPaymentTransaction(res);
                        // The null-conditional makes a null list compare as false, so a missing
                        // list is handled like an empty one.
                        if (trans?.Count > 0)
                        {
                            mExcelView.setCellValue(i, j++, GarletorPaymentTypes.GetPaymentTypeName(trans[0].PaymentTypeID));
                            mExcelView.setCellValue(i, j++, trans[0].DateCreated);
                            mExcelView.setCellValue(i, j++, trans[0].Amount);
                        }
                        else
                        {
                            // With no transaction, the three cells are skipped rather than
                            // written, keeping later columns aligned. For example, with no
                            // payments j goes from 36 to 39 here and to 42 in the next else, so
                            // Business Source still lands in column 42.
                            j += 3;
                        }
                        // The second payment group is written only when at least two transactions
                        // exist; otherwise its three columns are skipped in the same way.
                        if (trans?.Count > 1)
                        {
                            mExcelView.setCellValue(i, j++, GarletorPaymentTypes.GetPaymentTypeName(trans[1].PaymentTypeID));
                            mExcelView.setCellValue(i, j++, trans[1].DateCreated);
                            mExcelView.setCellValue(i, j++, trans[1].Amount);
                        }
                        else
                        {
                            j += 3;
                        }

                        // Column 42 holds the referral name looked up from ReferalID.
                        mExcelView.setCellValue(i, j++, GarletorReferals.getName(res.ReferalID));
                        // Status is written as the text of ReservationStatusID, not a looked-up
                        // display name.
                        mExcelView.setCellValue(i, j++, res.ReservationStatusID.ToString());

                        // Columns 44 to 47 take market category, UserText1, the ReservationText3
                        // name and UserText3. The two lookup names fall back to an empty string
                        // when no cache entry matches, so those cells receive "" rather than null.
                        string marketCat = GarletorCache.MarketCategories.Find(MC => MC.MarketCategoryID == res.MarketCatID)?.Name;
                        mExcelView.setCellValue(i, j++, (string.IsNullOrEmpty(marketCat) ? "" : marketCat));
                        mExcelView.setCellValue(i, j++, res.UserText1);
                        string resText3 = GarletorCache.ReservationText3s.Find(T => T.ReservationText3ID == res.ReservationText3ID)?.Name;
                        mExcelView.setCellValue(i, j++, (string.IsNullOrEmpty(resText3) ? "" : resText3));
                        mExcelView.setCellValue(i, j++, res.UserText3);

                        // Extra contacts are written only when the reservation has more than one
                        // contact. Any contact whose id equals the main contact's id is skipped,
                        // so each other contact adds nine cells in list order, starting at column
                        // 48.
                        if(res.Contacts.Count > 1)
                        {
                            foreach (GarletorContact C in res.Contacts)
                            {
                                if (C.ContactID != res.ContactID)
                                {
                                    mExcelView.setCellValue(i, j++, GarletorCache.LuLookupTitles.list.Find(T => T.ID == C.TitleID)?.name);
                                    mExcelView.setCellValue(i, j++, C.Firstname);
                                    mExcelView.setCellValue(i, j++, C.Lastname);
                                    // Each phone column of the extra-contact block is set to
                                    // Excel's "@" text format immediately before its value is
                                    // written, matching the text format given to the guest phone
                                    // headers.
                                    mExcelView.setColFormat(j, "@");
                                    mExcelView.setCellValue(i, j++, C.TelNumberCell);
                                    mExcelView.setColFormat(j, "@");
                                    mExcelView.setCellValue(i, j++, C.TelNumberHome);
                                    mExcelView.setColFormat(j, "@");
                                    mExcelView.setCellValue(i, j++, C.TelNumberWork);
                                    mExcelView.setCellValue(i, j++, C.EmailAddress);
                                    mExcelView.setCellValue(i, j++, GarletorCache.GetCountryString(C.CountryID));
                                    mExcelView.setCellValue(i, j++, C.Comment);
                                }
                            }
                        }

                        // Moves to the next sheet row only after every cell of this reservation
                        // has been written.
                        i++;
                    }
				}
			}
			catch (Exception ex)
			{
				// Any failure while building the header, querying or writing rows is rethrown with
				// a report-level message, keeping the original exception as the inner exception;
				// nothing partial is returned.
				throw new Exception("Could not get report data for reservation export", ex);
			}

			// The conversion runs outside the try, so its own failures are not wrapped. It
			// receives the caller's original end date, not the widened endDate used in the query.
			return ReportConverter.Converter.ConvertFromExcel(mExcelView, pHeader, pDescription, pStartDate, pEndDate);
		}
	}
}
