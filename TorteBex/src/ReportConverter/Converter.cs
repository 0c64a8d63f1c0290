using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ExcelNumberFormat;

namespace TorteBex.ReportConverter
{
    /// <summary>
    /// Turns the sheet a report was written on into a Report: one column per used sheet column,
    /// headed by the text of the column header rows (none when the sheet has no header rows),
    /// and one report row per sheet row below them, each cell with the value it was written with,
    /// shown in its number format, bold and aligned as on the sheet.
    /// </summary>
    public static class Converter
    {
        // Pixels of one character of an Excel column width, with the cell margins.
        private const int cPixelsPerCharacter = 7, cPixelsMargin = 5;

        /// <summary>A report without parameter lines, in the sheet's page orientation.</summary>
        public static Report ConvertFromExcel(ClosedXML pView, string pReportName, List<string> pDescriptions, DateTime pStartDate, DateTime pEndDate)
        {
            return convert(pView, pReportName, new List<string>(), pDescriptions, pStartDate, pEndDate, null);
        }

        public static Report ConvertFromExcel(ClosedXML pView, string pReportName, List<string> pParameters, List<string> pDescriptions, DateTime pStartDate, DateTime pEndDate, bool pLandscape)
        {
            return convert(pView, pReportName, pParameters, pDescriptions, pStartDate, pEndDate, pLandscape);
        }

        private static Report convert(ClosedXML pView, string pReportName, List<string> pParameters, List<string> pDescriptions, DateTime pStartDate, DateTime pEndDate, bool? pLandscape)
        {
            using (XLWorkbook lBook = new XLWorkbook(new MemoryStream(pView.GetAsStreamBytes())))
            {
                IXLWorksheet lSheet = lBook.Worksheet(1);
                Report lReport = new Report(pReportName, pParameters, pDescriptions, pStartDate, pEndDate, pLandscape ?? lSheet.PageSetup.PageOrientation == XLPageOrientation.Landscape);
                Report.Section lSection = new Report.Section();
                int lFirstHeader = lSheet.PageSetup.FirstRowToRepeatAtTop, lLastHeader = lSheet.PageSetup.LastRowToRepeatAtTop;
                int lLastCol = lSheet.LastColumnUsed() == null ? 0 : lSheet.LastColumnUsed().ColumnNumber();
                int lLastRow = lSheet.LastRowUsed() == null ? 0 : lSheet.LastRowUsed().RowNumber();

                for (int c = 1; c <= lLastCol; c++)
                {
                    IXLColumn lColumn = lSheet.Column(c);
                    Report.Column lReportColumn = new Report.Column { Width = (int)Math.Round(lColumn.Width * cPixelsPerCharacter) + cPixelsMargin, Alignment = alignment(lColumn.Style.Alignment.Horizontal, false) };
                    lReportColumn.Header = string.Join(" ", Enumerable.Range(lFirstHeader, lFirstHeader > 0 ? lLastHeader - lFirstHeader + 1 : 0).Select(r => lSheet.Cell(r, c).GetString()).Where(t => t.Length > 0));
                    lReportColumn.Style.Bold = lFirstHeader > 0 && lSheet.Cell(lLastHeader, c).Style.Font.Bold;
                    lSection.Columns.Add(lReportColumn);
                }

                for (int r = lLastHeader + 1; r <= lLastRow; r++)
                {
                    Report.Row lRow = new Report.Row { Height = (int)Math.Round(lSheet.Row(r).Height) };
                    for (int c = 1; c <= lLastCol; c++)
                        lRow.Cells.Add(cell(lSheet.Cell(r, c)));
                    lSection.Rows.Add(lRow);
                }
                lReport.AddSection(lSection);
                return lReport;
            }
        }

        private static Report.Cell cell(IXLCell pCell)
        {
            bool lIsNumber = pCell.DataType == XLDataType.Number || pCell.DataType == XLDataType.DateTime;
            Report.Cell lCell = new Report.Cell { Text = Convert.ToString(pCell.Value, CultureInfo.CurrentCulture), Value = pCell.Value, Alignment = alignment(pCell.Style.Alignment.Horizontal, lIsNumber) };
            lCell.Style.Bold = pCell.Style.Font.Bold;
            lCell.Style.FontSize = (int)pCell.Style.Font.FontSize;
            if (!string.IsNullOrEmpty(pCell.Style.NumberFormat.Format))
            {
                lCell.NumberFormat = pCell.Style.NumberFormat.Format;
                if (lIsNumber)
                    lCell.Text = new NumberFormat(lCell.NumberFormat).Format(pCell.Value, CultureInfo.CurrentCulture);
            }
            // The first cell of a merged range spans its columns; the others are left blank.
            if (pCell.IsMerged() && pCell.MergedRange().FirstCell().Address.Equals(pCell.Address))
                lCell.Span = pCell.MergedRange().ColumnCount();
            return lCell;
        }

        // The sheet's general alignment puts numbers and dates right and text left.
        private static ReportBuilder.HorizontalAlignment alignment(XLAlignmentHorizontalValues pAlignment, bool pIsNumber)
        {
            if (pAlignment == XLAlignmentHorizontalValues.Center || pAlignment == XLAlignmentHorizontalValues.CenterContinuous)
                return ReportBuilder.HorizontalAlignment.center;
            if (pAlignment == XLAlignmentHorizontalValues.Right || (pAlignment == XLAlignmentHorizontalValues.General && pIsNumber))
                return ReportBuilder.HorizontalAlignment.right;
            return ReportBuilder.HorizontalAlignment.left;
        }
    }
}
