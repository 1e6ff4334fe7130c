/*
 * Maps each chain to its native coin, always with a null token address, so NEAR and its testnet
 * share one currency. The kind argument is not read, and any other enum value throws.
 */
using System;

namespace Welrodex.Model.Services
{
    public class NetworkService
    {
        /// <summary>
        /// The chain's own coin, which has no token address.
        /// </summary>
        public Currency GetNativeCurrency(Blockchain chain, BlockchainKind kind)
        {
            return chain switch
            {
                Blockchain.HardHatLocal => new Currency("Ether", "ETH", null, 18),
                Blockchain.Zilliqa => new Currency("Zilliqa", "ZIL", null, 12),
                Blockchain.NEAR or Blockchain.NEAR_Testnet => new Currency("NEAR", "NEAR", null, 24),
                _ => throw new ArgumentOutOfRangeException(nameof(chain), chain, null)
            };
        }
    }
}
