using System.Linq;

namespace BelraBex
{
    public class SdhRateNames
    {
        /// <summary>True when the rate name is a package (SdlRateNames.IsPackage).</summary>
        public static bool IsPackageFromDB(int pRateNameID)
        {
            return SBase.Utils.CountRows("SdlRateNames", pRateNameID, "WHERE RateNameID=@RateNameID AND IsPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true), "@RateNameID") > 0;
        }

        /// <summary>The rate name's name, "" for no such rate name.</summary>
        public static string GetRateName(int pRateNameID)
        {
            return SdlCache.GetText("SELECT Name FROM SdlRateNames WHERE RateNameID=@ID", pRateNameID);
        }

        public static bool NameExists(string pName)
        {
            return SBase.Utils.CountRows("SdlRateNames", pName, "WHERE Name=@Name", "@Name") > 0;
        }

        /// <summary>The rate name with the name and its products, null when there is none.</summary>
        public static SdhRateName LoadRateByName(string pName)
        {
            return SdhRateName.Load("WHERE Name=@Value", pName).FirstOrDefault();
        }
    }
}
