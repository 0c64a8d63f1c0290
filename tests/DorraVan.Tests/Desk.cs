using System;
using System.IO;
using SdlBase;
using SdlBase.SemperWCF;
using Suite.Tests;

namespace DorraVan.Tests
{
    /// <summary>What the desktop tests share: a fresh service and spreadsheets to import.</summary>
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

        /// <summary>An xlsx file whose first sheet holds these rows (Sheets.Xlsx).</summary>
        public static string WriteSheet(params string[][] pRows)
        {
            string lPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            File.WriteAllBytes(lPath, Sheets.Xlsx(pRows));
            return lPath;
        }
    }
}
