/*
 * A transient restricted-address property named "Workflow" by its constructor, so IsItemProperty
 * returns false for it.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("WorkflowAddressProperty")]
    public class WorkflowAddressProperty : AddressProperty
    {
        public WorkflowAddressProperty()
        {
            Transient = true;
            Name = "Workflow";
        }
        public override PropertyType Type => PropertyType.RestrictedAddress;
    }

}
