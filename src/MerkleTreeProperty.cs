/*
 * A string property built like AddressProperty. It reports the Address type, carries a fee
 * multiplier and formats strings through WalletHelpers.FormatAddress.
 */
using Dahomey.Json.Attributes;
using Welrodex.Model.Services;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("MerkleTreeProperty")]
    public class MerkleTreeProperty : StringProperty
    {
        public override PropertyType Type => PropertyType.Address;
        public decimal FeeMultiplier { get; set; }

        public static string FormatAddress(string value)
        {
            return WalletHelpers.FormatAddress(value);
        }
    }
}
