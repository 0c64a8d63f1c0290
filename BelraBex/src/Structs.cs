using System.Collections.Generic;

namespace BelraBex.Structs
{
    /// <summary>A tax that applies to a product or expense type (SdlTaxes).</summary>
    public struct TaxInfo
    {
        public int mTaxID;
        public decimal mPercentage;
        public bool mIsActive;
    }

    /// <summary>A terminal's mapping of a product category to its storage area.</summary>
    public struct CategoryStoragePrinter
    {
        public int CategoryID;
        public int StorageAreaID;
    }

    /// <summary>A card payment terminal (SdlPaymentDevices).</summary>
    public struct PaymentDevice
    {
        public int DeviceID;
        public int DeviceTypeID;
        public string IPAddress;
        public int Port;
    }

    public struct POSPaymentStruct
    {
        public decimal Tendered;
        public decimal Change;
        public int PaymentTypeID;
        public int PosTabID;
        public string PosTerminalID;
        public int PaymentDeviceID;
        public int PosTabUserID;
        public string BuyerLPONumber;
        public int TipUserID;
        public int TipAccountID;
        public decimal Gratuity;
    }

    public struct POSResponseStruct
    {
        public bool Result;
        public string ResponseMessage;
    }

    /// <summary>An amount or a percentage of the tab balance, and who a tip goes to.</summary>
    public struct POSTenderedStruct
    {
        public decimal Amount;
        public decimal Percentage;
        public int TipUserID;
        public int TipAccountID;
    }

    /// <summary>A price override or quantity change of the lines TranIDs.</summary>
    public struct POSEditTransStruct
    {
        public List<int> TranIDs;
        public bool IsQty;
        public bool IsQtyAndPrice;
        public decimal NewVal;
        public POSTenderedStruct Tendered;
        public int SupervisorUserID;
        public int PosTabID;
    }

    public struct POSVoidResponseStruct
    {
        public string VoidLog;
        public List<SdhTransaction> Trans;
    }

    /// <summary>A returned line: its stock is brought back on hand or recorded as lost.</summary>
    public struct POSReturnStock
    {
        public int TransID;
        public bool BringBack;
        public string ReturnReason;
    }

    /// <summary>Where a tab is closed to: a reservation (with its contact or account) or an account.</summary>
    public struct ReserTagInfo
    {
        public int ResID;
        public int AccountID;
        public int ContactID;
        public bool IsConference;
        public string Name;
    }

    /// <summary>A debtor account of the remote reservation system.</summary>
    public struct POSRemoteResAccount
    {
        public string AccountNumber;
        public string AccountName;
    }
}
