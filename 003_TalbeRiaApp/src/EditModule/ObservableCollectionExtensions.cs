using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalbeRia.App.EditModule
{
    internal static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Appends the items in order, each reported as its own addition.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
