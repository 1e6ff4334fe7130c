/*
 * An integer property whose options are held as a list of strings. The constructor starts the list
 * empty, so EnsureOneItem validation fails until an option is added.
 */
using System.Collections.Generic;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("EnumProperty")]
    public class EnumProperty : IntegerProperty
    {
        public EnumProperty()
        {
            EnumValues = new List<string>();
        }

        public override PropertyType Type => PropertyType.Enum;

        [EnsureOneItem(ErrorMessage = "Type property should have at least one option")]
        public IList<string> EnumValues { get; set; }
    }
}
