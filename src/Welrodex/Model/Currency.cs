namespace Welrodex.Model
{
    /// <summary>
    /// The currency a workflow pays in. An address marks a token; none means the chain's own coin.
    /// </summary>
    public class Currency
    {
        public Currency()
        {
        }

        public Currency(string name, string symbol, string? address, int decimals)
        {
            Name = name;
            Symbol = symbol;
            Address = address;
            Decimals = decimals;
        }

        public string Name { get; set; }
        public string Symbol { get; set; }
        public string? Address { get; set; }
        public int Decimals { get; set; }
    }
}
