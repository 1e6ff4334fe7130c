/*
 * Validation attribute that passes only for a non-null IList with at least one element; null and
 * non-list values fail.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Welrodex.App.Model
{
    public class EnsureOneItemAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return value is IList list && list.Count > 0;
        }
    }
}
