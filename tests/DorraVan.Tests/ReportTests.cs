/*
 * Exercises the ClosedXML report wrapper from building to saving. A report is built through its
 * cell, formula, formatting, grouping, comment and sheet calls, and saved with SaveExcel or
 * showExcel. The written .xlsx is then reopened with ClosedXML's XLWorkbook and checked cell by
 * cell. The constructor sets the venue on a server from Desk.NewServer, and the assertions show
 * the report takes its header text and currency format from that venue. Reading cells back, saving
 * raw bytes, and sheet protection driven by the venue's ProtectReports flag are covered as well.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace DorraVan.Tests
{
    public class ReportTests
    {
        private readonly SdlBase.SemperWCF.SemperServiceClient mServer = Desk.NewServer();

        /// <summary>
        /// xUnit builds a new instance for every test, so these venue settings are applied afresh
        /// each time and ProtectReports starts unset.
        /// </summary>
        public ReportTests()
        {
            mServer.ActiveVenue.Name = "Harbour Lodge";
            mServer.ActiveVenue.CurrencySymbol = "R";
            mServer.ActiveVenue.SuperPassword = "s3cret";
        }

        [Fact]
        public void AReportIsBuiltAndSavedUnderTheReportsTempFolder()
        {
            ClosedXML lReport = new ClosedXML("Sales/Summary");
            // setHeader writes the venue name, title and period above the data and returns the
            // first free row. The formula checks below name B6 and C6, so that row is 6 here.
            int lRow = lReport.setHeader("Bar sales", "01/03/2024", "31/03/2024");
            lReport.setCellValue(lRow, 1, "Wine");
            lReport.setCellValue(lRow, 2, 2);
            lReport.setCellValue(lRow, "C", 80m);
            lReport.setCellValue(lRow + 1, 1, "Beer");
            lReport.setCellValue(lRow + 1, 2, 5);
            lReport.setCellValue(lRow + 1, "C", 20m);
            // Sorts rows lRow to lRow+1 over columns 1 to 3 by column 1 ascending. Beer then moves
            // above Wine, which is why row 6 is later expected to hold Beer with 20 in column C.
            lReport.Sort(lRow, 1, lRow + 1, 3, 1, true);
            // Joins the two referenced cells with the operator into a bracketed formula; with lRow
            // 6 this gives (B6*C6).
            lReport.setCellFormula(lRow, 4, lRow, 2, "*", lRow, 3);
            lReport.setCellSumFormula(lRow + 2, 3, lRow, 3, lRow + 1, 3);
            lReport.setRowFontBold(lRow + 2);
            lReport.setBorders(lRow, 1, lRow + 1, 4, Color.Black);
            lReport.setColWidth(1, 25);
            lReport.setCellFormat(lRow + 2, 3, lReport.getCurrencyFormat());
            lReport.group(lRow, lRow + 1);
            // collapseRows hides the grouped rows, so row lRow is asserted hidden below.
            lReport.collapseRows();
            lReport.addComments(lRow, 1, "Counted twice");
            lReport.setPageOrientation(true);
            lReport.FitToPage();
            lReport.addSheet("Detail");
            lReport.setCellValue(1, 1, "Till 1");

            // SaveExcel returns the path it wrote. The title's "/" becomes "-", and an underscore
            // plus a suffix follow, in the reports Custom\Temp folder.
            string lPath = lReport.SaveExcel();

            Assert.StartsWith(SdlBase.SdlDB.DefaultReportsPath + @"Custom\Temp\Sales-Summary_", lPath);
            Assert.EndsWith(".xlsx", lPath);
            using (XLWorkbook lBook = new XLWorkbook(lPath))
            {
                IXLWorksheet lSheet = lBook.Worksheet(1);
                Assert.Equal("Sales-Summary", lSheet.Name);
                Assert.Equal("Harbour Lodge", lSheet.Cell(1, 1).GetString());
                Assert.Equal("Bar sales", lSheet.Cell(3, 1).GetString());
                Assert.Equal("Generated for 01/03/2024 to 31/03/2024", lSheet.Cell(4, 1).GetString());
                Assert.Equal("Beer", lSheet.Cell(lRow, 1).GetString());
                Assert.Equal(20.0, lSheet.Cell(lRow, 3).GetDouble());
                Assert.Equal("(B6*C6)", lSheet.Cell(lRow, 4).FormulaA1);
                Assert.Equal("SUM(C6:C7)", lSheet.Cell(lRow + 2, 3).FormulaA1);
                // The format carries the venue symbol set in the constructor, with a separate
                // pattern for negative amounts.
                Assert.Equal("[$R] # ### ### ##0.00;[$R] -# ### ### ##0.00", lSheet.Cell(lRow + 2, 3).Style.NumberFormat.Format);
                Assert.True(lSheet.Cell(lRow + 2, 1).Style.Font.Bold);
                // Black was passed, yet the bottom-right cell of the range gets a medium bottom
                // border, so the weight is fixed by setBorders rather than by the caller.
                Assert.Equal(XLBorderStyleValues.Medium, lSheet.Cell(lRow + 1, 4).Style.Border.BottomBorder);
                Assert.Equal(25, lSheet.Column(1).Width);
                Assert.Equal("Counted twice", lSheet.Cell(lRow, 1).Comment.Text);
                Assert.True(lSheet.Row(lRow).IsHidden);
                Assert.Equal(XLPageOrientation.Landscape, lSheet.PageSetup.PageOrientation);
                Assert.Equal("Till 1", lBook.Worksheet("Detail").Cell(1, 1).GetString());
                // ProtectReports was never set in this test, so the saved sheet stays unprotected.
                Assert.False(lSheet.Protection.IsProtected);
            }
        }

        [Fact]
        public void ShowExcelProtectsTheSheetsSavesAndLetsTheOpenFailQuietly()
        {
            // With ProtectReports on, every sheet of the workbook written by showExcel is expected
            // to be protected, the added one included.
            mServer.ActiveVenue.ProtectReports = true;
            ClosedXML lReport = new ClosedXML("Occupancy");
            lReport.setCellValue(1, 1, "Rooms");
            // An empty sheet name falls back to the default name Sheet2, as the sheet list below
            // shows.
            lReport.addSheet("");
            string lFolder = SdlBase.SdlDB.DefaultReportsPath + @"Custom\Temp\";
            // One second of slack lets the file written by showExcel pass the last-write-time
            // filter even when timestamps round down.
            DateTime lStart = DateTime.Now.AddSeconds(-1);

            // showExcel runs under the dialog hook; no messages means that trying to open the
            // saved file raises nothing visible.
            Assert.Empty(Suite.Tests.Dialogs.Answering(lReport.showExcel));

            // Single throws if no file, or more than one file, written since lStart matches, so
            // older files from earlier runs are ignored.
            string lPath = Directory.GetFiles(lFolder, "Occupancy_*.xlsx").Single(f => File.GetLastWriteTime(f) >= lStart);
            using (XLWorkbook lBook = new XLWorkbook(lPath))
            {
                Assert.Equal(new[] { "Occupancy", "Sheet2" }, lBook.Worksheets.Select(s => s.Name));
                Assert.True(lBook.Worksheets.All(s => s.Protection.IsProtected));
                Assert.Equal("Rooms", lBook.Worksheet(1).Cell(1, 1).GetString());
            }
        }

        [Fact]
        public void CellsAndRowsAreReadBack()
        {
            ClosedXML lReport = new ClosedXML("Costs");
            lReport.setCellValue(1, 1, "Cost");
            lReport.setCellValue(1, 2, 150);
            lReport.setCellValue(1, 3, 4);
            lReport.setCellValue(1, 4, 0);
            lReport.setCellValue(2, 1, "Empty");

            // Values read back as strings. getDivideString divides the first cell by the second:
            // 150 / 4 gives 37.5. With the zero in D1 as divisor it returns the numerator, 150,
            // and 0 / 4 gives 0.
            Assert.Equal("150", lReport.getCellValue(1, 2));
            Assert.Equal("Cost", lReport.getCellText(1, 1));
            Assert.Equal("37.5", lReport.getDivideString("B1", "C1"));
            Assert.Equal("150", lReport.getDivideString("B1", "D1"));
            Assert.Equal("0", lReport.getDivideString("D1", "C1"));
            // Row 2 is the last row with content; nothing was written below it.
            Assert.Equal(2, lReport.getLastRowUsed());

            // The checks after this show the effect: the source row 1 is gone and the rows below
            // moved up, so Empty is now in row 1 and the copy placed at row 5 ends up in row 4.
            lReport.setRow(5, lReport.getRow(1), true);

            Assert.Equal("Empty", lReport.getCellText(1, 1));
            Assert.Equal("Cost", lReport.getCellText(4, 1));
            Assert.Equal("150", lReport.getCellText(4, 2));
        }

        [Fact]
        public void BytesAreSavedAsAReportAndNoBytesGiveNoPath()
        {
            byte[] lBytes = { 80, 75, 3, 4, 1, 2, 3 };

            // The static call writes the bytes unchanged to a file named from the title, with "/"
            // replaced by "-", in the Temp folder, and returns its path.
            string lPath = ClosedXML.SaveAndOpenReportFromBytes(lBytes, "Export/March");

            Assert.StartsWith(SdlBase.SdlDB.DefaultReportsPath + @"Custom\Temp\Export-March_", lPath);
            Assert.Equal(lBytes, File.ReadAllBytes(lPath));
            // Null bytes return an empty string instead of a path.
            Assert.Equal("", ClosedXML.SaveAndOpenReportFromBytes(null, "Export"));
        }
    }
}
