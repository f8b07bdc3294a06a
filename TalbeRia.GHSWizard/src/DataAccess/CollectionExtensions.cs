using System.Collections.Generic;

namespace TalbeRia.GHSWizard.DataAccess
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A read-only copy of the items, so later changes to the source do not reach callers
        /// that are enumerating the result.
        /// </summary>
        public static IReadOnlyCollection<T> ToReadOnly<T>(this IEnumerable<T> source)
        {
            return new List<T>(source).AsReadOnly();
        }
    }
}
