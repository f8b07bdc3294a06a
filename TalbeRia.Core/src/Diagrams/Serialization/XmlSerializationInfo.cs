using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;
using Splat;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// Provides way to read/write data into the particular XML element.
    /// </summary>
    public class XmlSerializationInfo : XmlSerializationInfoBase
    {
        /// <summary>
        /// Reference to factory.
        /// </summary>
        readonly IItemFactory<IDiagramItem> mFactory;

        /// <summary>
        /// Reference to symbol factory.
        /// </summary>
        readonly ISymbolFactory mSymbolFactory;

        #region Constructors

        /// <summary>
        /// Creates <see cref="XmlSerializationInfo"/> instance for the specified element. 
        /// </summary>
        /// <param name="factory">The item factory.</param>
        /// <param name="symbolFactory">The factory that creates symbols.</param>
        /// <param name="element">The serialized element.</param>
        public XmlSerializationInfo(IItemFactory<IDiagramItem> factory, ISymbolFactory symbolFactory, XElement element) : base(element)
        {
            this.mFactory = factory;
            this.mSymbolFactory = symbolFactory;
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate that is called when certain item is serialized.
        /// </summary>
        public event Action<ISerializable, XmlSerializationInfo> ItemSerialized;

        /// <summary>
        /// Delegate that is called when certain item is deserialized.
        /// </summary>
        public event Action<ISerializable, XmlSerializationInfo> ItemDeserialized;

        #endregion

        #region Properties

        /// <summary>
        /// Obtains the factory that creates diagram items.
        /// </summary>
        public IItemFactory<IDiagramItem> DiagramItemFactory => mFactory;

        #endregion

        #region Group members

        /// <summary>
        /// Adds serialized item to the underlying element.
        /// </summary>
        /// <param name="item">Sub item to add.</param>
        public void AddSubitem(IXmlSerializable item)
        {
            var subItemElement = new XElement(item.ElementName);
            // The child info shares this info's image cache, so nested items register into the
            // same picture store.
            var subItemInfo = new XmlSerializationInfo(mFactory, mSymbolFactory, subItemElement)
            {ImageCache = ImageCache};
            item.Serialize(subItemInfo);

            // The handler runs after the item has filled its element but before that element is
            // attached to this one.
            ItemSerialized?.Invoke(item, subItemInfo);

            Element.Add(subItemElement);
        }

        /// <summary>
        /// Adds reference property.
        /// </summary>
        /// <param name="name">Name of property.</param>
        /// <param name="value">Value to add.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
        public void AddProperty(string name, IXmlSerializable value)
        {
            var element = new XElement(name);

            var info = new XmlSerializationInfo(mFactory, mSymbolFactory, element) { ImageCache = ImageCache };

            // A reference property is stored as a wrapper element named after the property,
            // holding the item's own element.
            info.AddSubitem(value);

            Element.Add(element);
        }

        /// <summary>
        /// Gets sub items.
        /// </summary>
        public IEnumerable<T> GetSubitems<T>(IItemFactory<T> factory) where T : IXmlSerializable
        {
            // Each direct child element is passed to the factory by name; children the factory
            // returns null for are skipped and are not yielded.
            foreach (var subElement in this.Element.Elements())
            {
                var subInfo = new XmlSerializationInfo(mFactory, mSymbolFactory, subElement) { ImageCache = this.ImageCache };

                // This runs lazily, so nothing is created until the caller enumerates the result.
                T result = subInfo.Deserialize(factory);
                if (result != null)
                {
                    ItemDeserialized?.Invoke(result, subInfo);

                    yield return result;
                }
            }
        }

        /// <summary>
        /// Checks whether underlying element contains sub element with provided name.
        /// </summary>
        /// <param name="name">Name of property to check.</param>
        /// <returns>true if element contains specified sub element, false otherwise.</returns>
        public bool ContainsSubitemProperty(string name)
        {
            return Element.Element(name) != null;
        }

        /// <summary>
        /// Reads sub element of underlying element with provided name .
        /// </summary>
        /// <param name="name">Name of state that is being deserialized.</param>
        /// <param name="factory">The item factory.</param>
        /// <typeparam name="T">Type of property to deserialize.</typeparam>
        /// <returns>The sub-property of underlying element read from stream.</returns>
        public T ReadSubitemProperty<T>(string name, IItemFactory<T> factory) where T : IXmlSerializable
        {
            // This is the reverse of AddProperty: the wrapper must hold exactly one child
            // element, and SingleOrDefault throws on more than one. A missing wrapper makes
            // Element(name) null and throws.
            var element = Element.Element(name).Elements().SingleOrDefault();
            var subPropertyInfo = new XmlSerializationInfo(mFactory, mSymbolFactory, element) { ImageCache = ImageCache };

            T result = subPropertyInfo.Deserialize(factory);

            // Unlike GetSubitems, the handler fires even when the factory returned null.
            ItemDeserialized?.Invoke(result, subPropertyInfo);

            return result;
        }

        #endregion

        #region Deserialization of Items

        /// <summary>
        /// The cache which stores images.
        /// </summary>
        public ImageCache ImageCache { get; set; }

        /// <summary>
        /// Deserializes data into <see cref="IDiagramItem"/> instance.
        /// </summary>
        /// <returns>The deserialized state.</returns>
        public IDiagramItem DeserializeDiagramItem()
        {
            return Deserialize(mFactory);
        }

        /// <summary>
        /// Deserializes data into <typeparamref name="T"/> instance, using provided factory.
        /// </summary>
        /// <typeparam name="T">Type of object to deserialized.</typeparam>
        /// <param name="factory">The item factory.</param>
        /// <returns>The deserialized instance.</returns>
        public T Deserialize<T>(IItemFactory<T> factory) where T : IXmlSerializable
        {
            var elementName = Element.Name;

            // The element's local name picks the type, so a namespace on the element does not
            // affect which item is created.
            var t = factory.CreateItem(elementName.LocalName);

            // When the factory does not recognise the name, the result is null/default and nothing
            // is read.
            t?.Deserialize(this);

            return t;
        }

        /// <summary>
        /// Deserializes <see cref="ISymbol"/> instance from <see cref="XmlSerializationInfo"/>
        /// </summary>
        /// <returns>The resulting symbol</returns>
        /// <exception cref="System.NullReferenceException">Symbol cannot be recognized based on supplied value.</exception>
        public ISymbol GetSymbol()
        {
            var value = Element.Value;
            var symbol = mSymbolFactory.CreateSymbol(value);
            // A null returned by the symbol factory surfaces here as a NullReferenceException.
            symbol.Deserialize(this);
            return symbol;
        }

        #endregion

        #region Image serialization

        /// <summary>
        /// The regex to look for image
        /// </summary>
        static readonly Regex _imageIndexRegex = new Regex(@"#\((\d+)\)");

        /// <summary>
        /// Gets image from deserialization context.
        /// </summary>
        /// <returns>The deserialized image.</returns>
        /// <exception cref="System.FormatException">The inner text of this element is not valid base64 data.</exception>
        public IBitmap GetImage()
        {
            if (ImageCache != null)
            {
                // The text "#(n)" refers to picture n in the shared store, for example "#(3)"
                // gives key 3.
                var match = _imageIndexRegex.Match(Element.Value);

                if (match.Success)
                {
                    var key = int.Parse(match.Groups[1].Value);
                    // An unknown key gives null here and does not fall back to base64.
                    return ImageCache.GetImage(key);
                }
            }
            // Reached without a cache, or when the text is not a "#(n)" reference; it is then read
            // as inline base64.
            using (var ms = new MemoryStream( Convert.FromBase64String(Element.Value)))
            {
                Task<IBitmap> loadBitmap = BitmapLoader.Current.Load(ms, null, null);
                // The asynchronous load is waited on synchronously.
                loadBitmap.Wait();
                return loadBitmap.Result;
            }
        }

        /// <summary>
        /// Add content to the XML.
        /// </summary>
        /// <param name="image">the serializable object to add.</param>
        public void AddContent(IBitmap image)
        {
            if (ImageCache != null)
            {
                // The same picture content always maps to the same key, so duplicates share one
                // stored copy.
                var key = ImageCache.RegisterImage(image);
                Element.Add($"#({key})");
            }
            else
            {
                var imgBytes = image.ToBytes();
                Element.Add(Convert.ToBase64String(imgBytes));
            }
        }

        /// <summary>
        /// Serializes specified symbols into underlying element.
        /// </summary>
        /// <param name="symbol">The symbol to serialize.</param>
        public void AddContent(ISymbol symbol)
        {
            symbol.Serialize(this);
        }
        #endregion
    }
}
