/*
 * A transient address property with the fixed name "caller", reported as a restricted address;
 * because it is transient, IsItemProperty returns false for it.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("CallerAddressProperty")]
    public class CallerAddressProperty : AddressProperty
    {
        public const string StaticName = "caller";
        public CallerAddressProperty()
        {
            Transient = true;
            Name = StaticName;
        }
        public override PropertyType Type => PropertyType.RestrictedAddress;
    }

}
