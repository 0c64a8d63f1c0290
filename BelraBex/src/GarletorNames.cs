namespace BelraBex
{
    /// <summary>An account (company, agent, supplier) of the shared contact database (SdAccounts).</summary>
    public class GarletorAccount
    {
        /// <summary>The account's name, "" for no such account.</summary>
        public static string GetName(int pAccountID)
        {
            return SdlCache.GetText("SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@ID", pAccountID);
        }
    }

    /// <summary>The payment types under the name some of the code uses.</summary>
    public class GarletorPaymentTypes : SdlPaymentTypes
    {
        /// <summary>The payment type's name as the database holds it now, "" for no such type.</summary>
        public static string GetPaymentTypeName(int pPaymentTypeID)
        {
            return SdlCache.GetText("SELECT Description FROM SdlPaymentTypes WHERE PaymentTypeID=@ID", pPaymentTypeID);
        }
    }

    /// <summary>The business sources (referrals) reservations come from (SdlReferals).</summary>
    public class GarletorReferals
    {
        public static string getName(int pReferalID)
        {
            return SdlCache.GetText("SELECT Name FROM SdlReferals WHERE ReferalID=@ID", pReferalID);
        }
    }

    /// <summary>The sequences under the name some of the code uses.</summary>
    public class SdlSequence : GarletorSequence
    {
    }
}
