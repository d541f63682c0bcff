namespace PELDEBEX.Utils.Common
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extensions of lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Determines whether both lists have the same count and equal items in the same order.
        /// </summary>
        /// <typeparam name="T">The type of the items.</typeparam>
        /// <param name="list">The list.</param>
        /// <param name="other">The other list.</param>
        /// <returns>True if the lists are equal.</returns>
        public static bool IsListEqual<T>(this IList<T> list, IList<T> other)
        {
            // The Count check returns false before enumerating anything; SequenceEqual uses the
            // items' Equals, so value-comparing features compare by content. A null list throws.
            return list.Count == other.Count && list.SequenceEqual(other);
        }
    }
}
