/*
 * An address property that reports the RestrictedAddress type and adds no other state or behavior.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("RestrictedAddressProperty")]
    public class RestrictedAddressProperty : AddressProperty
    {
        public override PropertyType Type => PropertyType.RestrictedAddress;
    }
}
