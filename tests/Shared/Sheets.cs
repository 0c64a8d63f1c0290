using System.IO;
using ClosedXML.Excel;

namespace Suite.Tests
{
    /// <summary>Spreadsheets for the import tests.</summary>
    public static class Sheets
    {
        /// <summary>An xlsx whose first sheet holds these rows, each cell as text ("" or null leaves it blank).</summary>
        public static byte[] Xlsx(params string[][] pRows)
        {
            using (XLWorkbook lBook = new XLWorkbook())
            {
                IXLWorksheet lSheet = lBook.Worksheets.Add("Import");
                for (int r = 0; r < pRows.Length; r++)
                    for (int c = 0; c < pRows[r].Length; c++)
                        if (!string.IsNullOrEmpty(pRows[r][c]))
                            lSheet.Cell(r + 1, c + 1).SetValue(pRows[r][c]);
                MemoryStream lStream = new MemoryStream();
                lBook.SaveAs(lStream);
                return lStream.ToArray();
            }
        }

        /// <summary>A row of pCount cells, blank but for the given ones (index, text, index, text ...).</summary>
        public static string[] Row(int pCount, params object[] pCells)
        {
            string[] lRow = new string[pCount];
            for (int i = 0; i < pCount; i++) lRow[i] = "";
            for (int i = 0; i < pCells.Length; i += 2) lRow[(int)pCells[i]] = (string)pCells[i + 1];
            return lRow;
        }
    }
}
