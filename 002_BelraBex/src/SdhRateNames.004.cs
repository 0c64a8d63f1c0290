namespace BelraBex
{
    public partial class SdhRateNames
    {
        /// <summary>The rate name's name, "" for no such rate name.</summary>
        public static string GetRateName(int pRateNameID)
        {
            return SdlCache.GetText("SELECT Name FROM SdlRateNames WHERE RateNameID=@ID", pRateNameID);
        }
    }
}
