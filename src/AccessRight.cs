/*
 * Defines the kinds of access check a transition can carry, as subclasses of an empty abstract
 * base. Each concrete kind has its own JSON discriminator string, so a serialized AccessRight can
 * be matched back to its subclass. The validation attributes reject the kinds that lack the flow
 * URL or address they check against.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    public abstract class AccessRight
    {
    }

    [JsonDiscriminator("OpenAccessRight")]
    public class OpenAccessRight : AccessRight
    {
    }

    [JsonDiscriminator("WorkflowAccessRight")]
    public class WorkflowAccessRight : AccessRight
    {
        [Required(ErrorMessage = "Flow URL required for flow access")]
        public string FlowUrl { get; set; }
    }

    [JsonDiscriminator("RestrictedAccessRight")]
    public class RestrictedAccessRight : AccessRight
    {
        [Required(ErrorMessage = "User required for restricted access")] 
        public AddressProperty Address { get; set; }
    }


    [JsonDiscriminator("InternalAccessRight")]
    public class InternalAccessRight : AccessRight
    {
    }

    [JsonDiscriminator("MultipleAddressAccessRight")]
    public class MultipleAddressAccessRight : AccessRight
    {
        /// <summary>
        /// Required rejects a null list and MinLength(1) rejects an empty one. The list starts
        /// empty, so a fresh instance fails validation until an address is added.
        /// </summary>
        [Required]
        [MinLength(1, ErrorMessage = "At least one address required for access check")] 
        public IList<AddressProperty> Addresses { get; set; } = new List<AddressProperty>();
    }

    [JsonDiscriminator("OwnerAccessRight")]
    public class OwnerAccessRight : AccessRight
    {
    }
}
