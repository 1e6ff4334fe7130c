/*
 * Stores a boolean as its string form in Value.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("BooleanProperty")]
    public class BooleanProperty : Property
    {
        public override PropertyType Type => PropertyType.Boolean;

        public bool BoolValue
        {
            // A Value that is null or can't be parsed as a boolean reads as false.
            get => bool.TryParse(Value, out var b) && b;
            set => Value = value.ToString();
        }

        public override object GetTypedValue()
        {
            return BoolValue;
        }

        public override void SetTypedValue(object value)
        {
            // Null input stores false, but a non-null value whose text is not a boolean string
            // makes bool.Parse throw a FormatException.
            BoolValue = bool.Parse(value?.ToString() ?? false.ToString());
        }
    }
}
