using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// Provides functionality needed to serialize studio graph.
    /// </summary>
    public class XmlSerializationContext : ISerializationContext
    {
        #region Constructors

        /// <summary>
        /// Creates <see cref="XmlSerializationContext"/> instance.
        /// </summary>
        /// <param name="factory">The factory that creates diagram items.</param>
        /// <param name="symbolFactory">The factory that creates symbols.</param>
        public XmlSerializationContext(IDiagramItemFactory factory, ISymbolFactory symbolFactory)
        {
            mDiagramItemFactory = factory;
            mSymbolFactory = symbolFactory;
            // All layers, the picture store and the data sources are added under this one element,
            // in the order the Begin/End calls arrive.
            mRootElement = new XElement(XName.Get("StudioGraph"));
            // One cache serves the whole graph, so a picture used by several items on any layer is
            // written once and referred to by its number.
            mImageCache = new ImageCache();
        }

        #endregion

        #region Constants

        /// <summary>
        /// Obtains XML element name that is used to serialize data sources.
        /// </summary>
        public static string DataStoreXmlElementName => "DataSourceCollection";

        #endregion

        #region Auxiliary Methods

        /// <summary>
        /// Create <see cref="XmlSerializationInfo"/> instance for the specified element.
        /// </summary>
        /// <param name="element">The element to wrap.</param>
        /// <returns>The newly created <see cref="XmlSerializationInfo"/> object.</returns>
        public XmlSerializationInfo CreateSerializationInfo(XElement element)
        {
            // Every info made here shares the context's image cache, so pictures are written as
            // "#(n)" references rather than inline base64.
            return new XmlSerializationInfo(
                new XmlDiagramItemFactory(mDiagramItemFactory),
                mSymbolFactory,
                element)
            { ImageCache = mImageCache };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Obtains element that is a root for serialized graph.
        /// </summary>
        public XElement Root => mRootElement;
        #endregion

        #region ISerializationContext Members

        /// <summary>
        /// Start serialization of specified graph.
        /// </summary>
        /// <param name="graph">The graph to serialize.</param>
        public void Begin(IGraphController graph)
        {
        }

        /// <summary>
        /// Starrt serializing layer.
        /// </summary>
        /// <param name="layer">The layer to serialize.</param>
        public void BeginLayer(IDiagramLayer layer)
        {
            // create new layer
            mCurrentLayerElement = new XElement(XName.Get("StudioLayer"));

            // Each layer gets its own element; BeginLayer must come before SerializeItem, or items
            // go to the previous layer or to null.
            mCurrentLayer = CreateSerializationInfo(mCurrentLayerElement);
            mCurrentLayer.AddProperty("name", layer.ID);
            // "enabled" is written only when false, so a layer with no such property is taken as
            // enabled.
            if (!layer.IsEnabled)
            {
                mCurrentLayer.AddProperty("enabled", layer.IsEnabled);
            }
        }

        /// <summary>
        /// Finish serializing layer.
        /// </summary>
        /// <param name="layer">The layer</param>
        public void EndLayer(IDiagramLayer layer)
        {
            // The layer element is added only here; a layer begun but never ended is not part of
            // the output.
            mRootElement.Add(mCurrentLayerElement);
        }

        /// <summary>
        /// Serialize particular graph item into the file.
        /// </summary>
        /// <param name="item">Item to serialize.</param>
        public void SerializeItem(ISerializable item)
        {
            // Items that are not IXmlSerializable become null here and fail when their element
            // name is read.
            mCurrentLayer.AddSubitem(item as IXmlSerializable);
        }

        /// <summary>
        /// End serialization of specified graph.
        /// </summary>
        /// <param name="graph">The graph whose data sources are serialized.</param>
        public void End(IGraphController graph)
        {
            // serialize image cache
            if (!mImageCache.IsEmpty)
            {
                // The picture store is written only after all layers, because items register their
                // pictures during SerializeItem; it would be incomplete if written earlier.
                var imageCacheElement = new XElement(mImageCache.ElementName);
                var cacheInfo = CreateSerializationInfo(imageCacheElement);
                mImageCache.Serialize(cacheInfo);
                mRootElement.Add(imageCacheElement);
            }

            var dataSources = graph.DataSources;

            // With no data sources, no DataSourceCollection element is written at all.
            if (dataSources.Count != 0)
            {
                var dataStoreElement = new XElement(DataStoreXmlElementName);
                var dataStoreInfo = CreateSerializationInfo(dataStoreElement);

                foreach (var dataSource in dataSources)
                {
                    dataStoreInfo.AddSubitem(dataSource);
                }

                mRootElement.Add(dataStoreElement);
            }
        }
        #endregion

        #region Data

        XElement mRootElement;
        XElement mCurrentLayerElement;
        XmlSerializationInfo mCurrentLayer;
        IDiagramItemFactory mDiagramItemFactory;
        ISymbolFactory mSymbolFactory;
        readonly ImageCache mImageCache;

        #endregion
    }
}
