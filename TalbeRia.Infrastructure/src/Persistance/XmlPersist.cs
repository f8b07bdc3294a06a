/*
 * Keeps items of T as XML elements, grouped in one child element per category under a single root,
 * with the document cached in memory. Every public operation first calls Load, which builds the
 * document once: from the file if one is named and exists, otherwise as an empty root named by the
 * type string. Later calls reuse that document. Save writes changes back only when a filename was
 * given, so the type-only and document constructors keep all edits in memory, reachable through
 * Document. Update and removal match stored items by the alias key that Query extracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;

namespace TalbeRia.Infrastructure.Persistance
{
    public class XmlPersist<T> : IPersist<T> where T : IXmlSerializable, IEquatable<String>
    {
        #region Private fields
        string _type;
        XElement _root;
        XDocument _document;        
        private string _filename;
        #endregion

        #region Properties
        public XDocument Document
        {
            get { return _document; }
        }
        #endregion

        #region Constructor
        public XmlPersist(string type)
        {
            _type = type;
        }

        /// <summary>
        /// Because _document is already set, Load returns at once, so the given document's root
        /// becomes the store and no file is ever read.
        /// </summary>
        public XmlPersist(XDocument document)
        {            
            _document = document;
            _root = document.Root;
        }

        public XmlPersist(string type, string filename)
        {
            _type = type;
            _filename = filename;
        }
        #endregion
        public IReadOnlyList<T> GetItems(string category)
        {
            Load();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XElement section = _root.Element(category);
            // Each child of the category element is deserialized in document order. A missing
            // category yields an empty array rather than null.
            return section == null ? Enumerable.Empty<T>().ToArray() 
                                   : section.Elements().Select((c) => Deserialize(c, serializer)).ToArray(); 
        }

        public void InsertItem(string category, T item)
        {
            Load();
            XElement section = _root.Element(category);
            if (section == null)
            {
                section = new XElement(category);
                _root.Add(section);
            }
            section.Add(Serialize(item));
            Save();
        }

        public bool UpdateItem(string category, T item)
        {
            Load();
            XElement section = _root.Element(category);
            // A missing category is created here, but with no items it cannot match, so the method
            // returns false and the new empty section remains only in the in-memory document.
            if (section == null)
            {
                section = new XElement(category);
                _root.Add(section);
            }
            var items = Query(section, item);
            if (section != null && items.Any())
            {
                foreach (XElement element in items.ToList())
                {
                    element.Remove();
                }

                // All matching elements are removed and a single serialized item is appended, so
                // the updated item ends up last in its category.
                section.Add(Serialize(item));

                Save();
                return true;
            }
            return false;
        }
        public bool RemoveItem(string category, T item)
        {
            Load();
            XElement section = _root.Element(category);
            var items = Query(section, item);
            // The null check comes first so the null sequence that Query returns for a missing
            // section is never enumerated.
            if (section != null && items.Any())
            {
                foreach (XElement element in items.ToList())
                {
                    element.Remove();
                }
                Save();
                return true;
            }
            return false;
        }        
        public void Clear(string category)
        {
            Load();
            // RemoveAll strips the category element of its children and attributes but keeps the
            // element itself in the root.
            _root.Element(category).RemoveAll();
            Save();
        }

        public void Load()
        {
            if (_document != null)
            {
                return;
            }

            if (!String.IsNullOrEmpty(_filename) && File.Exists(_filename))
            {                
                _document = XDocument.Load(_filename);
                _root = _document.Root;
            }
            else
            {
                _document = new XDocument();
                _root = new XElement(_type);
                _document.Add(_root);
            }
        }

        public void Save()
        {
            if (_document == null || String.IsNullOrEmpty(_filename))
            {
                return;
            }
            _document.Save(_filename);
        }

        private IEnumerable<XElement> Query(XElement section, T item)
        {
            // The match key comes from the first line of item.ToString() that contains "Alias",
            // taking the text after its last '='. Every element whose item equals that key, as T
            // compares itself to a string, is selected. If no line contains "Alias", the call
            // throws.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return section?.Elements().Where((element) => Deserialize(element, serializer).Equals(item.ToString().Split(Environment.NewLine.ToCharArray()).FirstOrDefault(s => s.Contains("Alias")).Split('=').LastOrDefault().Trim()));
        }

        private static XElement Serialize(T value)
        {
            var serializer = new XmlSerializer(typeof(T));            
            var builder = new StringBuilder();
            // Omitting the declaration leaves only the element markup, which XElement.Parse turns
            // into a node that can be added to a section.
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, value);
            }            
            return XElement.Parse(builder.ToString());          
        }

        private static T Deserialize(XElement element, XmlSerializer serializer)
        {
            using (XmlReader reader = element.CreateReader())            
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
