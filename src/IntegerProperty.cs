/*
 * Stores an integer of any size as decimal text in Value.
 */
using System.Numerics;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("IntegerProperty")]
    public class IntegerProperty : NumericProperty
    {
        public override PropertyType Type => PropertyType.Integer; 

        public BigInteger IntValue
        {
            // A null Value reads as 0, but a non-numeric Value makes BigInteger.Parse throw.
            get => BigInteger.Parse(Value ?? 0.ToString());
            set => Value = value.ToString();
        }

        public override object GetTypedValue()
        {
            return IntValue;
        }

        public override void SetTypedValue(object value)
        {
            // Null input stores 0. Any other value is parsed from its ToString text, so "1.5"
            // throws a FormatException.
            IntValue = BigInteger.Parse(value?.ToString() ?? 0.ToString());
        }
    }
}
