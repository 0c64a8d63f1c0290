namespace BelraBex
{
    /// <summary>A reservation's own rate (SdCustomRates): per unit or per person (RateType 1) at Adultpp a night.</summary>
    public class SdhCustomRate
    {
        private static readonly SdlColumns mRow = new SdlColumns(typeof(SdhCustomRate), "SdCustomRates", false, "CustomRateID", "RateType", "Adultpp");

        public int CustomRateID { get; set; }
        public int RateType { get; set; }
        public decimal Adultpp { get; set; }

        /// <summary>Saves the rate, as a new one (given its ID) when it has no ID yet.</summary>
        public bool Save()
        {
            return mRow.Save(this);
        }
    }
}
