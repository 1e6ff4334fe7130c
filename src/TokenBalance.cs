/*
 * Pairs an address string with a decimal amount of a token.
 */
namespace Welrodex.App.Model
{
    public class TokenBalance
    {
        public string Address { get; set; }
        public decimal Amount { get; set; }
    }
}
