/*
 * Binary search over an already sorted IList<T>, following the List<T>.BinarySearch convention: it
 * returns the found index, or the bitwise complement of the insertion point.
 */
using System;
using System.Collections.Generic;

namespace TalbeRia.Core
{
    public static class CollectionExtensions
    {
        public static int BinarySearch<T>(this IList<T> list, T value, IComparer<T> comparer = null)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            comparer = comparer ?? Comparer<T>.Default;

            var lower = 0;
            var upper = list.Count - 1;

            while (lower <= upper)
            {
                // Taking half the distance from lower keeps the midpoint from overflowing, which
                // lower + upper could do on very large indices.
                var middle = lower + (upper - lower) / 2;
                var comparisonResult = comparer.Compare(value, list[middle]);
                if (comparisonResult == 0)
                    return middle;
                else if (comparisonResult < 0)
                    upper = middle - 1;
                else
                    lower = middle + 1;
            }

            // Example: searching for 4 in [1,3,5] ends with lower 2, so the result is ~2 = -3;
            // applying ~ again gives the insertion index 2. An empty list returns ~0 = -1.
            return ~lower;
        }
    }
}
