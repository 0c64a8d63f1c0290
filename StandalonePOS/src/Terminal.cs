namespace StandalonePOS
{
    public class Terminal
    {
        /// <summary>The POS terminal a product is charged on: its number and the rate it sells at.</summary>
        public struct POSTerminal
        {
            public string TerminalNo;
            public int RateNameID;
        }
    }
}
