namespace BelraBex.Enums
{
    public enum TransactionTypes { Generic, ChargedExpense }

    /// <summary>Stored in SdTransactions.ReturnedType (tinyint); Normal is the default.</summary>
    public enum ReturnedTypes : byte { Normal = 0, Returned = 1, Expire = 2 }

    /// <summary>The ExpenseTypeIDs the code books its own rows under.</summary>
    public enum ExpenseTypes { Discount = 1, Gratuity = 2 }

    /// <summary>SdlPaymentDevices.DeviceTypeID: a terminal on a serial port or on a socket.</summary>
    public enum PaymentDeviceTypes { SERIAL = 1, SOCKET = 2 }

    public enum PayBayTransactionType { Sale }

    public enum ESDDeviceTypes { Samsung = 1 }

    /// <summary>Tax labels stored by name in SdTransactions.TaxLabel.</summary>
    public enum TaxLabels { NonGSTGratuity }

    public enum ModifierRules { ModPriceOverride = 1 }

    public enum PosRateRules { SecondHalfPrice = 1 }

    /// <summary>SdMonthRates.RateType.</summary>
    public enum RateTypeConsts { PerUnit = 0, PerPerson = 1, Write = 2 }

    /// <summary>Products the system keeps under fixed ProductIDs.</summary>
    public enum OkTokProductTypes { HotelCreditID = 1 }

    public enum RemoteResSystem { None, Semper }
}
