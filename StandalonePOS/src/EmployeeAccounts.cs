using BelraBex;

namespace StandalonePOS
{
    /// <summary>Tabs on an employee account: staff pay the cost price of what they take.</summary>
    public class EmployeeAccounts
    {
        /// <summary>
        /// The staff amount of pQty of the product: its last cost price times the quantity, or
        /// pPrice when the product has no cost price.
        /// </summary>
        public static decimal GetStaffAmount(int pProductID, decimal pPrice, short pQty, int pPosTabID, int pStorageAreaID, int pTransactionID)
        {
            decimal costPrice = SdhProduct.GetProductLastPrice(pProductID);
            return costPrice > 0 ? costPrice * pQty : pPrice;
        }
    }
}
