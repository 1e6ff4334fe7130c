using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welrodex.Model.Helpers
{
    /// <summary>
    /// Turns display names into member names, URL slugs and enum labels.
    /// </summary>
    public static class MemberHelper
    {
        private static readonly Regex NonAlphaNumeric = new Regex(@"[^\p{L}\p{Nd}]+");

        /// <summary>
        /// Splits the name into words at every character that is not a letter or digit, capitalizes
        /// each word and joins them; "Nft owner" gives "nftOwner", or "NftOwner" without lowerFirst.
        /// </summary>
        public static string? ToMemberCase(this string? name, bool lowerFirst = true, string separator = "")
        {
            if (name == null)
            {
                return null;
            }

            var words = NonAlphaNumeric.Split(name).Where(x => x.Length > 0)
                .Select(x => char.ToUpperInvariant(x[0]) + x.Substring(1));
            var result = string.Join(separator, words);
            return lowerFirst && result.Length > 0 ? char.ToLowerInvariant(result[0]) + result.Substring(1) : result;
        }

        /// <summary>
        /// The URL slug of a name: lower case, with each run of other characters one underscore;
        /// "Sketch NFT" gives "sketch_nft".
        /// </summary>
        public static string? GetUrl(this string? name)
        {
            return name == null ? null : NonAlphaNumeric.Replace(name.ToLowerInvariant(), "_").Trim('_');
        }

        /// <summary>
        /// The member's [Description] text, else its name.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return (field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute)?.Description ?? name;
        }
    }
}
