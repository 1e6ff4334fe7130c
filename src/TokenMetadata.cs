/*
 * Token contract record: Url is the Id; defaults mint 1000000000 with 18 decimals.
 */
namespace Welrodex.App.Model
{
    public class TokenMetadata : ContractMetadata
    {
        public override string Url => Id;
        public bool IsClaimable { get; set; }
        public long InitialMint { get; set; } = 1000000000;
        public int Decimals { get; set; } = 18;
         
    }
}
