/*
 * Turns a raw stored value into display text, chosen by the runtime type and the name of its
 * property.
 */
using System;
using System.Linq;
using System.Numerics;
using Welrodex.Model;

namespace Welrodex.App.Model
{
    public static class PropertyExtensions
    {
        public static object Format(this Property? property, Workflow workflow, object? value)
        {
            // Money is read as integer wei, and missing or unparseable input gives zero. Enums
            // index EnumValues, so "2" gives the third of three or more values; other values fall
            // back to text. Timestamps are Unix seconds shown in local time.
            var res = property switch
            {
                MoneyProperty money
                    => money.WeiToEther(BigInteger.TryParse(value?.ToString() ?? 0.ToString(), out var wei) ? wei : BigInteger.Zero).ToString(),
                EnumProperty enumProperty
                    => int.TryParse(value?.ToString() ?? string.Empty, out var idx) && idx < enumProperty.EnumValues.Count
                        ? enumProperty.EnumValues[idx]
                        : value?.ToString(),
                TimestampProperty ts => long.TryParse(value?.ToString(), out var ticks)
                    ? DateTimeOffset.FromUnixTimeSeconds(ticks).ToLocalTime().ToString(ModelConstants.DateTimeFormat)
                    : value,
                _ => value
            };

            // Runs after the switch, so a property named exactly "Status" shows the name of the
            // matching state, or else the raw text.
            if (property?.Name == "Status")
                res = workflow.States.FirstOrDefault(x => long.TryParse(value?.ToString() ?? 0.ToString(), out var id) && x.Id == id)?.Name ?? value?.ToString();

            // Non-string values keep the switch result.
            if (property is AddressProperty)
            {
                if (value is string val)
                {
                    res = AddressProperty.FormatAddress(val);
                }
            }
            return res;
        }
    }
}
