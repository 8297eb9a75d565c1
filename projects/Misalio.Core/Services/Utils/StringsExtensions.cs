/*
 * Joins any sequence into one string with string.Join, each element turned into text by its
 * ToString.
 */
using System.Collections.Generic;

namespace Services.Utils
{
    public static class StringsExtensions
    {
        public static string JoinStrings<T>(this IEnumerable<T> self, string separator)
        {
            return string.Join(separator, self);
        }
    }
}
