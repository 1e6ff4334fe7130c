/*
 * The address-only counterpart of AddressAndPersonInfoProperty, with four string members. Members
 * lists them as Street, Region, Index, Country, and StructProperty.SetTypedValue relies on that
 * order when it assigns a JSON array element by element.
 */
using System.Collections.Generic;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("AddressInfoProperty")]
    public class AddressInfoProperty : StructProperty
    {
        public override PropertyType Type => PropertyType.AddressInfo;
        /// <summary>
        /// Returns a new empty object; member values are read through Members instead.
        /// </summary>
        public override object GetTypedValue()
        {
            return new object();
        }

        public StringProperty Street { get; set; } = new StringProperty() { Name = "Street" };

        public StringProperty Region { get; set; } = new StringProperty() { Name = "Region" };

        public StringProperty Index { get; set; } = new StringProperty() { Name = "Index" };

        public StringProperty Country { get; set; } = new StringProperty() { Name = "Country" };

        public override IEnumerable<Property> Members
        {
            get => new StringProperty[] { Street, Region, Index, Country };
        }
    }
}
