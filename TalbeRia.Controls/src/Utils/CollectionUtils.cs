/*
 * Extension helpers for sequences and arrays: reducing a projected sequence to one shared value,
 * and prepending items to an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Controls.Utils
{
    public static class CollectionUtils
    {
        public static TObject GetCommonItemOrDefault<T, TObject>(this IEnumerable<T> collection, Func<T, TObject> selector, TObject defaultValue = default)
        {
            // An empty sequence has no common value, so the default comes back.
            if (!collection.Any())
                return defaultValue;

            var collection1 = collection.Select(selector);
            var first = collection1.First();

            // The projection is enumerated again here, with object.Equals as the test; projected
            // values {3, 3, 3} yield 3, while {3, 4} yields the default.
            if (!collection1.All((Func<TObject, bool>)(i => object.Equals((object)i, (object)first))))
                return defaultValue;

            return first;
        }

        public static T[] AddFront<T>(this T[] arr, params T[] items)
        {
            Array appended = Array.CreateInstance(typeof(T), arr.Length + items.Length);
            // Items fill the front and the original elements follow; [c, d].AddFront(a, b) gives
            // [a, b, c, d].
            Array.Copy(items, appended, items.Length);
            Array.Copy(arr, 0, appended, items.Length, arr.Length);
            return (T[])appended;
        }
    }
}
