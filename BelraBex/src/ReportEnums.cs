namespace BelraBex.Enums
{
    /// <summary>SdlProducts.MeasurementTypeID: kept in ml (litres in bulk) or in mg (kg in bulk).</summary>
    public enum MeasurementTypes { None = 0, Liquid = 1, Dry = 2 }
}

namespace BelraBex
{
    /// <summary>
    /// SdReservations.ReservationStatusID of a reservation still being captured. A booked
    /// reservation holds one of the statuses 0 to 4 (the contact import writes only those).
    /// </summary>
    public enum ResStatuses { open = 5 }
}
