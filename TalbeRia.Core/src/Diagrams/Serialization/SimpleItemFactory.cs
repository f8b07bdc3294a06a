using System;
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// Provides simple way to dynamically create items that have base type.
    /// </summary>
    /// <typeparam name="T">Type of item to create.</typeparam>
    public class SimpleItemFactory<T> : IItemFactory<T>
    {
        /// <summary>
        /// Creates <see cref="SimpleItemFactory{T}"/> instance.
        /// </summary>
        /// <param name="create">The function that creates item.</param>
        public SimpleItemFactory(Func<string, T> create)
        {
            mCreate = create;
        }

        /// <summary>
        /// Creates <see cref="SimpleItemFactory{T}"/> instance that creates items only for the expected element name.
        /// </summary>
        /// <param name="expectedItem">The name of xml state that particular factory can deserialize.</param>
        /// <param name="create">The function that creates state.</param>
        public SimpleItemFactory(string expectedItem, Func<T> create)
        {
            // Any other name gives default(T), null for reference types, so callers such as
            // GetSubitems skip the element.
            mCreate = (s) => (s == expectedItem) ? create() : default(T);
        }

        /// <summary>
        /// Creates an item.
        /// </summary>
        /// <param name="elementName">The name of element that contains serialized item.</param>
        /// <returns>The created item.</returns>
        public T CreateItem(string elementName)
        {
            return mCreate(elementName);
        }
        Func<string, T> mCreate;
    }
    /// <summary>
    /// Provides simple way to create specified type based on name.
    /// </summary>
    public class DictionaryItemFactory<T> : IItemFactory<T>
    {
        /// <summary>
        /// Creates <see cref="DictionaryItemFactory{T}"/> instance.
        /// </summary>
        public DictionaryItemFactory()
        {
            mCreateDict = new Dictionary<string, Func<T>>();
        }

        /// <summary>
        /// Creates <see cref="DictionaryItemFactory{T}"/> instance.
        /// </summary>
        /// <param name="createDict">The dictionary that would be used to transform.(Would not be copied!)</param>
        public DictionaryItemFactory(IDictionary<string, Func<T>> createDict)
        {
            // The dictionary is kept by reference, so later changes to it by the caller change
            // what this factory creates.
            mCreateDict = createDict;
        }

        /// <summary>
        /// Adds create function.
        /// </summary>
        /// <param name="expectedItem">The expected item.</param>
        /// <param name="create">The create function.</param>
        /// <returns>Current factory instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="expectedItem"/> is null.</exception>
        /// <exception cref="ArgumentException">An element with the same key already exists</exception>
        public DictionaryItemFactory<T> AddCreateFunction(string expectedItem, Func<T> create)
        {
            // Registering the same name twice throws instead of replacing the first entry.
            mCreateDict.Add(expectedItem, create);
            return this;
        }

        /// <summary>
        /// Creates item.
        /// </summary>
        /// <param name="elementName">Name of element.</param>
        /// <returns>The item instance.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="elementName"/> is null.</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">An item with supplied name was not found.</exception>
        public T CreateItem(string elementName)
        {
            // Unlike SimpleItemFactory, an unknown name throws KeyNotFoundException rather than
            // returning default.
            return mCreateDict[elementName]();
        }

        IDictionary<string, Func<T>> mCreateDict;
    }
}
