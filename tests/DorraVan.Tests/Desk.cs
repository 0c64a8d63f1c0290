using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using SdlBase;
using SdlBase.SemperWCF;

namespace DorraVan.Tests
{
    /// <summary>What the desktop tests share: a fresh service, spreadsheets to import, and message boxes closed.</summary>
    internal static class Desk
    {
        public static SemperServiceClient NewServer()
        {
            SemperServiceClient lServer = new SemperServiceClient();
            SdlDB.DBServer = lServer;
            SdlDB.DefaultReportsPath = Path.Combine(Path.GetTempPath(), "dorravan-tests");
            SdlCache.ActiveUserID = 7;
            return lServer;
        }

        /// <summary>An xlsx whose first sheet holds these rows, each cell as text ("" leaves it blank).</summary>
        public static string WriteSheet(params string[][] pRows)
        {
            string lPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (XLWorkbook lBook = new XLWorkbook())
            {
                IXLWorksheet lSheet = lBook.Worksheets.Add("Import");
                for (int r = 0; r < pRows.Length; r++)
                    for (int c = 0; c < pRows[r].Length; c++)
                        if (pRows[r][c] != "")
                            lSheet.Cell(r + 1, c + 1).SetValue(pRows[r][c]);
                lBook.SaveAs(lPath);
            }
            return lPath;
        }

        /// <summary>A row of pCount cells, blank but for the given ones (index, text, index, text ...).</summary>
        public static string[] Row(int pCount, params object[] pCells)
        {
            string[] lRow = new string[pCount];
            for (int i = 0; i < pCount; i++) lRow[i] = "";
            for (int i = 0; i < pCells.Length; i += 2) lRow[(int)pCells[i]] = (string)pCells[i + 1];
            return lRow;
        }

        /// <summary>Runs pAction, closing each message box it shows; gives their texts in order.</summary>
        public static List<string> ClosingMessageBoxes(Action pAction)
        {
            List<string> lTexts = new List<string>();
            FieldInfo lText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (Timer lTimer = new Timer { Interval = 50 })
            {
                lTimer.Tick += (s, e) =>
                {
                    foreach (Form lForm in new List<Form>(openForms()))
                        if (lText.DeclaringType.IsInstanceOfType(lForm))
                        {
                            lTexts.Add((string)lText.GetValue(lForm));
                            lForm.Close();
                        }
                };
                lTimer.Start();
                pAction();
            }
            return lTexts;
        }

        private static IEnumerable<Form> openForms()
        {
            foreach (Form lForm in Application.OpenForms) yield return lForm;
        }
    }
}
