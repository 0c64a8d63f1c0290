namespace BelraBex
{
    public partial class SdlExpenseType
    {
        public string Name { get { return Description; } set { Description = value; } }
        public bool IsActive { get; set; }
        /// <summary>Transactions are booked under the type.</summary>
        public bool TransExist { get; set; }
    }

    public partial class SdlExpenseTypes
    {
        private const string cTransExist = "(SELECT COUNT(*) FROM SdTransactions T WHERE T.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID)>0";
    }
}
