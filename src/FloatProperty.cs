/*
 * A numeric property that keeps only whole numbers despite the decimal naming. Every path through
 * DecimalValue and SetTypedValue parses with BigInteger and falls back to "0" when parsing fails.
 */
using System.Numerics;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("FloatProperty")]
    public class FloatProperty : NumericProperty
    {
        public override PropertyType Type => PropertyType.Float; 

        public virtual string DecimalValue
        {
            get => BigInteger.TryParse(Value, out var bigint) ? bigint.ToString() : 0.ToString();
            // For example "12.5" fails BigInteger.TryParse and is stored as "0"; null also becomes
            // "0".
            set => Value = BigInteger.TryParse(value ?? 0.ToString(), out var bigint) ? bigint.ToString() : 0.ToString();
        }

        public override object GetTypedValue()
        {
            return DecimalValue;
        }

        public override void SetTypedValue(object value)
        {
            // Only string inputs are parsed; any non-string object, even a number, is treated as
            // "0".
            DecimalValue = BigInteger.TryParse(value as string ?? 0.ToString(), out var bigint) ? bigint.ToString() : 0.ToString();
        }
    }
}
