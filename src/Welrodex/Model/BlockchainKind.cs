namespace Welrodex.Model
{
    /// <summary>
    /// The contract platform of a chain. Unknown is the default.
    /// </summary>
    public enum BlockchainKind
    {
        Unknown,
        Evm,
        SubstrateContracts
    }
}
