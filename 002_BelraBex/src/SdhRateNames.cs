namespace BelraBex
{
    public partial class SdhRateNames
    {
        /// <summary>True when the rate name is a package (SdlRateNames.IsPackage).</summary>
        public static bool IsPackageFromDB(int pRateNameID)
        {
            return SBase.Utils.CountRows("SdlRateNames", pRateNameID, "WHERE RateNameID=@RateNameID AND IsPackage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true), "@RateNameID") > 0;
        }
    }
}
