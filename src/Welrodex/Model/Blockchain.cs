namespace Welrodex.Model
{
    /// <summary>
    /// The chains a workflow can be deployed to. RPC routes in specs name them.
    /// </summary>
    public enum Blockchain
    {
        HardHatLocal,
        Zilliqa,
        NEAR,
        NEAR_Testnet
    }
}
