/*
 * A transient restricted-address property whose constructor fixes its name to the "Workflow owner"
 * constant; because it is transient, IsItemProperty returns false for it.
 */
using System;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("WorkflowAddressOwnerProperty")]
    public class WorkflowAddressOwnerProperty : AddressProperty
    {
        public const string StaticName = "Workflow owner";
        public WorkflowAddressOwnerProperty()
        {
            Transient = true;
            Name = StaticName;
        }
        public override PropertyType Type => PropertyType.RestrictedAddress;
    }

}
