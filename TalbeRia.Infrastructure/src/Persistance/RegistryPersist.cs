/*
 * Stores lists of serializable items in the current user's registry, as one binary value per
 * category under a subkey that is opened or created at construction. Every change reads the whole
 * array for a category with BinaryFormatter, edits it as a list, and writes the full array back
 * through UpdateValues. A missing value reads as an empty list. A value that cannot be
 * deserialized reads as null, which the mutating methods turn into a SerializationException
 * instead of overwriting the stored data.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TalbeRia.Infrastructure.Persistance
{
    public class RegistryPersist<T> : IPersist<T> where T : ISerializable
    {
        #region Private fields        
        RegistryKey _regKey;
        #endregion

        #region Constructor
        public RegistryPersist(string key)
        {      
            // CreateSubKey opens the subkey if it exists and creates it otherwise, so later reads
            // and writes have a writable key.
            _regKey = Registry.CurrentUser.CreateSubKey(key);
        }
        #endregion

        public IReadOnlyList<T> GetItems(string category)
        {
            var items = _regKey.GetValue(category, null);
            if (items == null)
            {                
                return Enumerable.Empty<T>().ToArray();
            }

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream(items as byte[]))
            {
                T[] deserialized = null;
                try
                {
                    // A failed deserialization, or stored data that is not a T[], leaves
                    // deserialized null, so callers can tell unreadable data apart from an absent
                    // category, which returns an empty array.
                    deserialized = formatter.Deserialize(stream) as T[];
                }
                catch(Exception)
                {

                }
                return deserialized;
            }
        }
        public void InsertItem(string category, T item)
        {
            var itemsList = GetItems(category)?.ToList() ?? throw Unreadable(category);

            itemsList.Add(item);
            UpdateValues(category, itemsList);
        }

        public bool RemoveItem(string category, T item)
        {
            var itemsList = GetItems(category)?.ToList() ?? throw Unreadable(category);
            
            // Remove uses T's Equals and drops only the first equal entry. Nothing is written back
            // when no entry matches.
            bool isRemoved = itemsList.Remove(item);
            if (isRemoved)
            {
                UpdateValues(category, itemsList);
            }

            return isRemoved;
        }
        
        public bool UpdateItem(string category, T item)
        {
            var itemsList = GetItems(category)?.ToList() ?? throw Unreadable(category);

            // The old entry is found through T's Equals and the replacement is appended, so an
            // updated item moves to the end of the stored array.
            bool isRemoved = itemsList.Remove(item);
            if (isRemoved)
            {
                itemsList.Add(item);
                UpdateValues(category, itemsList);
            }

            return isRemoved;
        }       

        public void Clear(string category)
        {
            _regKey.DeleteValue(category);
        }

        private static SerializationException Unreadable(string category)
        {
            return new SerializationException("The stored value of category '" + category + "' cannot be read as " + typeof(T[]).Name + ".");
        }

        private void UpdateValues(string key, List<T> values)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            byte[] binar = null;             
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, values.ToArray());
                stream.Flush();
                stream.Position = 0;
                binar = stream.GetBuffer();
            }
            _regKey.SetValue(key, binar, RegistryValueKind.Binary);
        }
    }
}
