/*
 * The plain text property: GetTypedValue returns Value unchanged, and SetTypedValue stores the
 * value's ToString text, keeping null as null.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("StringProperty")]
    public class StringProperty : Property
    {
        public override PropertyType Type { get => PropertyType.String; }
        public bool NonNullOrEmpty { get; set; }

        public override object GetTypedValue()
        {
            return Value;
        }

        public override void SetTypedValue(object value)
        {
            Value = (value != null) ? value.ToString() : null;
        }
    }
}
