/*
 * A struct property grouping six string fields for a person's contact and postal details. Members
 * returns them in a fixed order, and StructProperty.SetTypedValue uses that order to assign array
 * elements, so reordering the array changes which stored value lands in which field.
 */
using System.Collections.Generic;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("AddressAndPersonInfoProperty")]
    public class AddressAndPersonInfoProperty : StructProperty
    {
        public override PropertyType Type => PropertyType.AddressAndPersonInfo;
        /// <summary>
        /// Returns a new empty object; the data itself is read through the member properties.
        /// </summary>
        public override object GetTypedValue()
        {
            return new object();
        }

        public StringProperty PersonName { get; set; } = new StringProperty() { Name = "Person Name" };

        public StringProperty Email { get; set; } = new StringProperty() { Name = "Email" };

        public StringProperty Street { get; set; } = new StringProperty() { Name = "Street" };

        public StringProperty Region { get; set; } = new StringProperty() { Name = "Region" };

        public StringProperty Index { get; set; } = new StringProperty() { Name = "Index" };

        public StringProperty Country { get; set; } = new StringProperty() { Name = "Country" };

        public override IEnumerable<Property> Members
        {
            get => new StringProperty[] { PersonName, Email, Street, Region, Index, Country };
        }
    }
}
