/*
 * Adds AddRange to any IList<T>, appending items one at a time through Add in enumeration order.
 */
using System.Collections.Generic;

namespace Welrodex.App.Model.Helpers
{
    public static class EnumerableExtensions
    {
        public static void AddRange<T>(this IList<T> source, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                source.Add(item);
            }
        }
    }
}
