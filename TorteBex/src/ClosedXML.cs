using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ClosedXML.Excel;

namespace TorteBex
{
    /// <summary>
    /// DorraVan's Excel report wrapper, with what the data side's reports add to it: the header
    /// with the data side's venue, the rows of column headers, merging with a chosen alignment,
    /// "@" as the text format, and the workbook as xlsx bytes.
    /// ReportConverter.Converter turns the sheet into a Report.
    /// </summary>
    public class ClosedXML : DorraVan.ClosedXML
    {
        public ClosedXML(string pReportName) : base(pReportName)
        {
        }

        /// <summary>As DorraVan's, with the name of the venue the data side loads (SdlVenues) in row 1.</summary>
        public new int setHeader(string pDescription = "", string pStartDateStr = "", string pEndDateStr = "")
        {
            int lRow = base.setHeader(pDescription, pStartDateStr, pEndDateStr);
            setCellValue(1, 1, BelraBex.SdlCache.ActiveVenue.Name);
            return lRow;
        }

        /// <summary>
        /// Makes the row one of the column headers: the rows printed at the top of every page,
        /// which the converter reads as the report's column headers. Rows between two header rows
        /// become headers too.
        /// </summary>
        public void addRowToColumnHeadersRange(int pRow)
        {
            IXLPageSetup lPage = mWorkSheet.PageSetup;
            int lFirst = lPage.FirstRowToRepeatAtTop > 0 && lPage.FirstRowToRepeatAtTop < pRow ? lPage.FirstRowToRepeatAtTop : pRow;
            lPage.SetRowsToRepeatAtTop(lFirst, lPage.LastRowToRepeatAtTop > pRow ? lPage.LastRowToRepeatAtTop : pRow);
        }

        /// <summary>Merges the range; the top-left cell, whose style the merged area shows, gets the alignment.</summary>
        public void mergeAndAlign(int pRow1, int pCol1, int pRow2, int pCol2, HorizontalAlignment pHorizontal, VerticalAlignment pVertical)
        {
            if (pRow1 > 0 && pCol1 > 0 && pRow2 > 0 && pCol2 > 0)
            {
                setCellAlignment(pRow1, pCol1, pHorizontal);
                mWorkSheet.Cell(pRow1, pCol1).Style.Alignment.Vertical = pVertical == VerticalAlignment.Top ? XLAlignmentVerticalValues.Top
                    : pVertical == VerticalAlignment.Bottom ? XLAlignmentVerticalValues.Bottom : XLAlignmentVerticalValues.Center;
                mWorkSheet.Range(pRow1, pCol1, pRow2, pCol2).Merge();
            }
        }

        /// <summary>
        /// As DorraVan's, except that "@" is the text format here (DorraVan turns it into General):
        /// the reports set it so that phone numbers keep their leading zeros and plus signs.
        /// </summary>
        public new void setColFormat(int pCol, string pFormat)
        {
            if (pFormat == "@")
                setColFormatText(pCol);
            else
                base.setColFormat(pCol, pFormat);
        }

        /// <summary>The workbook as the bytes of an .xlsx file.</summary>
        public byte[] GetAsStreamBytes()
        {
            // The stream stays open: the workbook keeps it as its source and reads it again when
            // it is saved the next time.
            MemoryStream lStream = new MemoryStream();
            mWorkBook.SaveAs(lStream);
            return lStream.ToArray();
        }
    }
}
