namespace BelraBex
{
    /// <summary>
    /// A modifier rate rule: ModPriceOverride takes ReplaceValueY off as an amount, other rules as a
    /// percentage of the product's price.
    /// </summary>
    public class SdlModifierRules
    {
        public int ModifierRuleID { get; set; }
        public double ReplaceValueY { get; set; }
    }
}
