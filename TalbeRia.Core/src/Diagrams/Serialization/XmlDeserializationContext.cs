using System.Collections.Generic;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data.Csv;
using Splat;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// De-serialization context which reads data from a <see cref="XDocument"/>.
    /// </summary>
    public class XmlDeserializationContext : IDeserializationContext
    {
        /// <summary>
        /// Holds the current document.
        /// </summary>
        private XDocument m_document = null;

        /// <summary>
        /// Holds the root xml element.
        /// </summary>
        private XElement m_root = null;

        /// <summary>
        /// Holds the current layer element being deserialized.
        /// </summary>
        private XElement m_layerElement = null;

        /// <summary>
        /// Holds the current graph controller.
        /// </summary>
        private IGraphController m_graph = null;

        /// <summary>
        /// Holds the current item factory.
        /// </summary>
        private IDiagramItemFactory m_factory = null;

        /// <summary>
        /// Holds the current symbol factory.
        /// </summary>
        private ISymbolFactory m_symbolFactory = null;

        /// <summary>
        /// Holds the current image cache.
        /// </summary>
        private ImageCache m_imageCache = null;

        /// <summary>
        /// Holds the current data store.
        /// </summary>
        private DictionaryItemFactory<IDataSource> m_dataSourceFactory;

        /// <summary>
        /// Creates a new instance of the <see cref="XmlDeserializationContext"/> class.
        /// </summary>
        public XmlDeserializationContext(IDiagramItemFactory factory, ISymbolFactory symbolFactory, XDocument document)
        {
            m_document = document;
            m_root = document.Root;
            m_factory = factory;
            m_symbolFactory = symbolFactory;
            m_dataSourceFactory = new DictionaryItemFactory<IDataSource>();

            // Only CSV sources can be rebuilt; a data store child with any other element name has
            // no create function registered.
            m_dataSourceFactory.AddCreateFunction(CsvDataSource.XmlElementName, () => new CsvDataSource());
        }

        /// <summary>
        /// Gets the root element.
        /// </summary>
        public XElement Root
        {
            get { return m_root; }
        }

        /// <summary>
        /// Creates a new XmlDeserializationContext instance.
        /// </summary>
        /// <param name="factory">The shape factory.</param>
        /// <param name="symbolFactory">The symbol factory.</param>
        /// <param name="document">The XML document.</param>
        public static XmlDeserializationContext CreateFromDocument(IDiagramItemFactory factory, ISymbolFactory symbolFactory, XDocument document)
        {
            return new XmlDeserializationContext(factory, symbolFactory, document);
        }

        /// <summary>
        /// Creates a new XmlDeserializationContext instance.
        /// </summary>
        /// <param name="factory">The shape factory.</param>
        /// <param name="symbolFactory">The symbol factory.</param>
        /// <param name="text">The XML text.</param>
        public static XmlDeserializationContext CreateFromText(IDiagramItemFactory factory, ISymbolFactory symbolFactory, string text)
        {
            return CreateFromDocument(factory, symbolFactory, XDocument.Parse(text));
        }

        /// <summary>
        /// Creates an initialized serialization information instance.
        /// </summary>
        public XmlSerializationInfo CreateSerializationInfo(XElement element)
        {
            // Every info shares the same image cache, which stays null until Begin reads the cache
            // element, so items created before Begin see no cache.
            return new XmlSerializationInfo(new XmlDiagramItemFactory(m_factory), m_symbolFactory, element) { ImageCache = m_imageCache };
        }

        /// <summary>
        /// Begins the deserializaation.
        /// </summary>
        /// <param name="graph">The current graph.</param>
        public void Begin(IGraphController graph)
        {
            m_graph = graph;

            // The image cache is restored before any layer is read so that image items can resolve
            // their cached images during GetItems.
            XElement imageCacheElement = m_root.Element(ImageCache.XmlElementName);

            if (imageCacheElement != null)
            {
                m_imageCache = new ImageCache();

                XmlSerializationInfo info = CreateSerializationInfo(imageCacheElement);

                m_imageCache.Deserialize(info);
            }

            // Data sources are attached to the graph in Begin, before items are read, so bound
            // items find their sources.
            XElement dataStoreElement = m_root.Element(XmlSerializationContext.DataStoreXmlElementName);

            if (dataStoreElement != null)
            {
                XmlSerializationInfo info = CreateSerializationInfo(dataStoreElement);

                foreach (IDataSource c in info.GetSubitems<IDataSource>(m_dataSourceFactory))
                {
                    graph.AddDataSource(c);
                }
            }
        }

        /// <summary>
        /// Gets the layers to deserialize.
        /// </summary>
        public IEnumerable<IDiagramLayer> GetLayers()
        {
            // m_layerElement records the layer just yielded; GetItems relies on the caller asking
            // for a layer's items before advancing to the next layer.
            foreach (XElement element in m_root.Elements(CoreSettings.TqY6QFTyYc(1656)))
            {
                m_layerElement = element;

                XmlSerializationInfo info = CreateSerializationInfo(element);

                // The layer index comes from the element, and IsEnabled is set only when the
                // property is present, so otherwise the factory default stands.
                IDiagramLayer layer = m_graph.LayerFactory.Create(info.ReadIntProperty(CoreSettings.TqY6QFTyYc(1670)));

                if (info.ContainsProperty(CoreSettings.TqY6QFTyYc(1678)))
                {
                    layer.IsEnabled = info.ReadBoolProperty(CoreSettings.TqY6QFTyYc(1678));
                }

                yield return layer;
            }
        }

        /// <summary>
        /// Gets the items for a given layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public IEnumerable<IDiagramItem> GetItems(IDiagramLayer layer)
        {
            // This reads the layer most recently yielded by GetLayers, not the layer argument, so
            // it must be called while that layer is current.
            XmlSerializationInfo info = CreateSerializationInfo(m_layerElement);

            return info.GetSubitems<IDiagramItem>(new XmlDiagramItemFactory(m_factory));
        }

        /// <summary>
        /// Ends the deserializaation.
        /// </summary>
        /// <param name="graph">The current graph.</param>
        public void End(IGraphController graph)
        {
        }
    }
}
