using System.Collections.Generic;

namespace TalbeRia.Infrastructure.Persistance
{
    /// <summary>
    /// A simple persistance interface that allows store elements in categories with
    /// various methods.
    /// </summary>
    public interface IPersist<T>
    {
        /// <summary>
        /// Returns the list of elements in the specified category.
        /// </summary>
        /// <param name="category">The category whose elements to return.</param>
        IReadOnlyList<T> GetItems(string category);

        /// <summary>
        /// Inserts the specified item in the given category.
        /// </summary>
        /// <param name="category">The category to add the item to.</param>
        /// <param name="item">The item to add.</param>
        void InsertItem(string category, T item);

        /// <summary>
        /// Removes the specified item from the category, if it is there.
        /// </summary>
        /// <param name="category">The category to check.</param>
        /// <param name="item">The item to delete.</param>
        bool RemoveItem(string category, T item);

        /// <summary>
        /// Updates the specified item in the specified category.
        /// </summary>
        /// <param name="category">The category to update the item in.</param>
        /// <param name="item">The value to update.</param>
        bool UpdateItem(string category, T item);

        /// <summary>
        /// Clears the entire list.
        /// </summary>
        /// <param name="category">The category to clear.</param>
        void Clear(string category);
    }
}
