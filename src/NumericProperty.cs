/*
 * An abstract base for number-like properties that adds optional lower and upper bounds, held as
 * nullable ints.
 */
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("NumericProperty")]
    public abstract class NumericProperty : Property
    {
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
    }
}
