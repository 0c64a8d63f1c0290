namespace BelraBex
{
    /// <summary>An expense type (SdlExpenseTypes): what a charged expense, discount or tip is.</summary>
    public class SdlExpenseType
    {
        internal static readonly SdlColumns mRow = new SdlColumns(typeof(SdlExpenseType), "SdlExpenseTypes", false, "ExpenseTypeID", "Description", "IsTaxable", "IsActive",
            "(SELECT COUNT(*) FROM SdTransactions T WHERE T.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID)>0=TransExist");

        public int ExpenseTypeID { get; set; }
        public string Description { get; set; }
        public string Name { get { return Description; } set { Description = value; } }
        public bool IsTaxable { get; set; }
        public bool IsActive { get; set; }
        /// <summary>Transactions are booked under the type.</summary>
        public bool TransExist { get; set; }
    }
}
