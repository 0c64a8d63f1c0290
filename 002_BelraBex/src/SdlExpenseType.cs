namespace BelraBex
{
    /// <summary>An expense type (SdlExpenseTypes): what a charged expense, discount or tip is.</summary>
    public partial class SdlExpenseType
    {
        public int ExpenseTypeID { get; set; }
        public string Description { get; set; }
        public bool IsTaxable { get; set; }
    }
}
