/*
 * Stores a point in time as Unix seconds in Value, accepting either a number of seconds or a
 * date-time string as input. GetTypedValue and SetTypedValue both go through the static
 * GetSeconds, which tries the regex first and otherwise parses the text as a long.
 */
using System.Text.RegularExpressions;
using Dahomey.Json.Attributes;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("TimestampProperty")]
    public class TimestampProperty : NumericProperty
    {
        [JsonIgnore]
        private static Regex _timeRegex = new Regex(@"^[0-9]{4}\-[0-9]{2}\-[0-9]{2}T[0-9]{2}:[0-9]{2}(:[0-9]{2})?$");

        public override PropertyType Type { get => PropertyType.Timestamp; }

        public decimal DecimalValue
        {
            get => GetSeconds();
            // Convert.ToInt64 rounds a fractional decimal to the nearest integer, with ties going
            // to the even number, before storing it.
            set => Value = System.Convert.ToInt64(value).ToString();
        }

        public override object GetTypedValue()
        {
            return DecimalValue;
        }

        public override void SetTypedValue(object value)
        {
            DecimalValue = GetSeconds(value?.ToString());
        }

        public long GetSeconds()
        {
            return GetSeconds(Value);
        }

        private static long GetSeconds(string value)
        {
            if (value == null)
            {
                // Null reads as 0 seconds.
                return 0;
            }

            if (_timeRegex.IsMatch(value))
            {
                // The text carries no offset and DateTimeStyles.None is used, so ParseExact
                // applies the local time zone and the stored seconds depend on the machine's zone.
                var t = System.DateTimeOffset.ParseExact(value, new[] { ModelConstants.DateTimeFormat, "yyyy-MM-ddTHH:mm" }, null, System.Globalization.DateTimeStyles.None);
                return t.ToUnixTimeSeconds();
            }
            else
            {
                // Any other text must be an integer, or long.Parse throws.
                return long.Parse(value);
            }

        }
    }
}
