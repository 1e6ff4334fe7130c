/*
 * Derives what a deployed contract supports from its deployment time and chain, and picks the
 * factors for scaling currency amounts. Each flag compares DeployedAt with a fixed cutoff; a null
 * DeployedAt makes the lifted comparisons false, so only big-number payments count as supported
 * then. GetCurrencyDecimals uses the big-number flag to choose between a fixed six-digit scale and
 * the currency's full decimals.
 */
using System;
using System.Numerics;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    public class WorkflowFeatures
    {
        private readonly ContractMetadata _metadata;
        
        public WorkflowFeatures(ContractMetadata metadata)
        {
            _metadata = metadata;
        }
        
        public bool SupportsPagination => _metadata.DeployedAt > new DateTime(2022, 10, 22);
        public bool SupportsOnlyMine => _metadata.DeployedAt < new DateTime(2023, 8, 25, 10, 40, 6);
        /// <summary>
        /// Zilliqa contracts with a deployment time never support big-number payments, whatever the
        /// date.
        /// </summary>
        public bool SupportsBigNumPayments => _metadata.DeployedAt is null || (_metadata.SelectedChain != Blockchain.Zilliqa && _metadata.DeployedAt > new DateTimeOffset(2023, 8, 13, 21, 0, 0, TimeSpan.Zero));
        public bool SupportsIndexedEvents => _metadata.DeployedAt > new DateTime(2023,9,8);

        public BigInteger GetCurrencyDecimals(Currency currency, bool isReverse = false)
        {
            // A null currency uses the chain default: 24 for Zilliqa, 18 otherwise.
            var currencyDecimals = currency?.Decimals ?? GetDefault();
            if (!SupportsBigNumPayments)
            {
                if (isReverse)
                {
                    // With 18 decimals this is 10^12 while the forward factor is 10^6; below 6
                    // decimals the exponent goes negative and BigInteger.Pow throws.
                    return BigInteger.Pow(10, currencyDecimals-6);
                }
                else
                {
                    return BigInteger.Pow(10, 6);
                }
            }
            else
            {
                if (isReverse)
                {
                    // With big-number support amounts already carry full decimals, so the reverse
                    // factor is 1 and the forward one is 10^decimals, e.g. 10^18.
                    return BigInteger.One;
                }
                else
                {
                    return BigInteger.Pow(10, currencyDecimals);
                }
            }
        }

        private int GetDefault()
        {
            if (_metadata.SelectedChain != Blockchain.Zilliqa)
            {
                return 18;
            }
            else
            {
                return 24;
            }
        }
    }
}
