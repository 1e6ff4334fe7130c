/*
 * Stores a date as text and parses it when read.
 */
using System;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("DateProperty")]
    public class DateProperty : Property
    {
        public override PropertyType Type => PropertyType.Date;

        public override object GetTypedValue()
        {
            // DateTimeOffset.Parse throws on a null or unparseable Value, so reading a property
            // that was never set fails here.
            return DateTimeOffset.Parse(Value);
        }

        public override void SetTypedValue(object value)
        {
            // Null stores an empty string, which the getter then cannot parse.
            Value = value?.ToString() ?? string.Empty;
        }
    }
}
