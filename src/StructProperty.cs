/*
 * Base for properties made of member properties; SetTypedValue takes a JSON array and hands
 * element i to member i.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Welrodex.App.Model
{
    /// <summary>
    /// Represents a property composed of member properties.
    /// </summary>
    public abstract class StructProperty : Property
    {
        public abstract IEnumerable<Property> Members { get; }

        public override void SetTypedValue(object value)
        {
            var valueArray = value as JArray;
            var members = Members.ToList();
            // A length mismatch leaves every member unchanged instead of assigning part of the
            // array. A value that is not a JArray becomes null here, and reading Count on it
            // throws.
            if (valueArray.Count != members.Count)
            {
                return;
            }
            for (var i = 0; i < members.Count(); i++)
            {
                // The order of Members decides which element each member receives.
                members[i].SetTypedValue(valueArray[i]);
            }
        }
    }
}
