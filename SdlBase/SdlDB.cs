using System;
using System.IO;
using SBase;
using SdlBase.SemperWCF;

namespace SdlBase
{
    /// <summary>
    /// The desktop side's way to the suite's service, its reports folder, its log and the SQL
    /// literal helpers.
    /// </summary>
    public static class SdlDB
    {
        public enum LogType { Error }

        private static SemperServiceClient mDBServer = new SemperServiceClient();
        private static string mDefaultReportsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports") + Path.DirectorySeparatorChar;

        /// <summary>
        /// The client of the suite's service. Setting another one drops what SdlCache holds,
        /// because that came from the previous one.
        /// </summary>
        public static SemperServiceClient DBServer
        {
            get { return mDBServer; }
            set { mDBServer = value; SdlCache.Reset(); }
        }

        /// <summary>
        /// The reports folder, ending in a separator. Its Custom\Temp folder, where reports made
        /// on the fly are saved, is created when missing.
        /// </summary>
        public static string DefaultReportsPath
        {
            get
            {
                Directory.CreateDirectory(mDefaultReportsPath + @"Custom\Temp\");
                return mDefaultReportsPath;
            }
            set { mDefaultReportsPath = value.EndsWith(@"\") || value.EndsWith("/") ? value : value + Path.DirectorySeparatorChar; }
        }

        /// <summary>The password reports are protected with: the active venue's super password.</summary>
        public static string getSuperPassword()
        {
            return DBServer.GetActiveVenue().SuperPassword;
        }

        /// <summary>Writes to the log; a log that cannot be written is let go, never thrown.</summary>
        public static void WriteLog(string pMessage, LogType pLogType)
        {
            try
            {
                Utils.WriteLog(pMessage, (Utils.LogType)pLogType);
            }
            catch (Exception)
            {
            }
        }

        public static void WriteLog(Exception pException, LogType pLogType)
        {
            WriteLog(pException.ToString(), pLogType);
        }

        public static string SQLSetIdStr(int pID)
        {
            return Utils.SQLSetIdStr(pID);
        }

        public static string SQLString(string pValue)
        {
            return Utils.SQLString(pValue, false);
        }

        public static string SQLBoolean(bool pValue)
        {
            return DatabaseHandlers.DatabaseHandler.SQLBoolean(pValue);
        }

        /// <summary>The application this desktop runs as, which the starting program sets.</summary>
        public static LordaliaWCF.Enums.AppEnum CurrentApp { get; set; }

        /// <summary>Whether the reservation calendar may repaint; off while a form closes and its callers refresh.</summary>
        public static bool RepaintCalendar { get; set; } = true;
    }
}
