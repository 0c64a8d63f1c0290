using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>A look-up list (titles, POS revenue IDs ...) as the screens' combo boxes hold it.</summary>
    public class SdlLookup
    {
        public List<SdlLookupElement> list = new List<SdlLookupElement>();
    }

    public class SdlLookupElement
    {
        public int ID { get; set; }
        public string name { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>A market category a reservation is booked under (SdlMarketCategories).</summary>
    public class SdlMarketCategory
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdlMarketCategory), "SdlMarketCategories", false, "MarketCategoryID", "Name", "IsActive");

        public int MarketCategoryID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>A choice of a reservation's third user text (SdlReservationTextThrees).</summary>
    public class SdlReservationTextThree
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdlReservationTextThree), "SdlReservationTextThrees", false, "ReservationText3ID", "Name", "IsActive");

        public int ReservationText3ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>A business source (referral) reservations come from (SdlReferals).</summary>
    public class SdlReferal
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdlReferal), "SdlReferals", false, "ReferalID", "Name", "IsActive");

        public int ReferalID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
