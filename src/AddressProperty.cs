/*
 * A string property holding an address, with a fee multiplier and a static helper that formats
 * address strings by delegating to WalletHelpers.FormatAddress.
 */
using Dahomey.Json.Attributes;
using Welrodex.Model.Services;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("AddressProperty")]
    public class AddressProperty : StringProperty
    {
        public override PropertyType Type => PropertyType.Address;
        public decimal FeeMultiplier { get; set; }

        public static string FormatAddress(string value)
        {
            return WalletHelpers.FormatAddress(value);
        }
    }
}
