using System;

namespace SdlBase.Enums
{
    /// <summary>
    /// The enumerations of the service's contract. Each WCF namespace names them through a class
    /// Enums derived from this one (SemperWCF.Structs.Enums), so that they are defined once.
    /// </summary>
    public class SdlEnums
    {
        /// <summary>How a product is measured (SdhProduct.MeasurementTypeID).</summary>
        public enum MeasurementTypes { Each = 0, Volumes = 1, Weights = 2 }

        /// <summary>The part of the suite an activity (AddActivity) belongs to.</summary>
        public enum ActivityCategory { StockTake, Reservations }
    }
}
