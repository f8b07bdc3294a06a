using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;
using Splat;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// De-serialization context which reads data from a <see cref="XDocument"/>.
    /// </summary>
    public class TacDeserializationContext : IDeserializationContext
    {
        /// <summary>
        /// Holds the XDocument
        /// </summary>
        private readonly XDocument m_document;

        /// <summary>
        /// Holds the root element
        /// </summary>
        private readonly XElement m_root;

        /// <summary>
        /// Holds the bounding rect elemetn.
        /// </summary>
        private readonly XElement m_boundingRect;

        /// <summary>
        /// Holds the meta data element.
        /// </summary>
        private readonly XElement m_metadata;

        /// <summary>
        /// Holds the factory used to create items.
        /// </summary>
        private readonly IDiagramItemFactory m_factory;

        /// <summary>
        /// Holds the current graph.
        /// </summary>
        private IGraphController m_graph;

        /// <summary>
        /// Creates a new instance of the <see cref="TacDeserializationContext"/> class.
        /// </summary>
        public TacDeserializationContext(IDiagramItemFactory factory, XDocument document)
        {
            m_document = document;
            m_factory = factory;
            m_root = document.Root;
            m_metadata = m_root.Element(CoreSettings.TqY6QFTyYc(1318));
            // Single throws unless exactly one child of the shapes element carries the marker
            // attribute with the expected value, so a file with none or with two fails here,
            // before any layer is read.
            m_boundingRect = m_root.Element(CoreSettings.TqY6QFTyYc(1338))
                     .Elements()
                     .Single(c => c.Attribute(CoreSettings.TqY6QFTyYc(3128)) != null && c.Attribute(CoreSettings.TqY6QFTyYc(3128)).Value == CoreSettings.TqY6QFTyYc(6192));
        }

        /// <summary>
        /// Gets the root element.
        /// </summary>
        public XElement Root
        {
            get { return m_root; }
        }

        /// <summary>
        /// Gets the metdata element.
        /// </summary>
        public XElement Metadata
        {
            get { return m_metadata; }
        }

        /// <summary>
        /// Gets the bounding rect element.
        /// </summary>
        public XElement BoundingRect
        {
            get { return m_boundingRect; }
        }

        /// <summary>
        /// Gets the xml elements representing shapes.
        /// </summary>
        public IEnumerable<XElement> Shapes
        {
            get { return m_root.Element(CoreSettings.TqY6QFTyYc(1338)).Elements(); }
        }

        /// <summary>
        /// Creates serialization information from an xml element.
        /// </summary>
        /// <param name="element">An xml element.</param>
        public TacSerializationInfo CreateSerializationInfo(XElement element)
        {
            return new TacSerializationInfo(element);
        }

        /// <summary>
        /// Begins the deserialization of a graph.
        /// </summary>
        /// <param name="graph"></param>
        public void Begin(IGraphController graph)
        {
            m_graph = graph;
        }

        /// <summary>
        /// Gets the layers to deserialize.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IDiagramLayer> GetLayers()
        {
            // The disabled back layer is produced only when some shape is ghosted; otherwise only
            // layer 1 is yielded.
            if (Shapes.Any(c => IsGhosted(c)))
            {
                // The back layer is created first and disabled, because GetItems uses IsEnabled to
                // decide which elements belong to which layer.
                IDiagramLayer backLayer = m_graph.LayerFactory.Create(0);

                backLayer.IsEnabled = false;

                yield return backLayer;
            }

            yield return m_graph.LayerFactory.Create(1);
        }

        /// <summary>
        /// Gets the items for a given layer.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public IEnumerable<IDiagramItem> GetItems(IDiagramLayer layer)
        {
            // The bounding rect is excluded from the items because it describes the label area,
            // not a shape.
            IEnumerable<XElement> diagramShapeElements = Shapes.Except(new[] { m_boundingRect });

            // Enabled layers take the non-ghosted elements and the disabled back layer takes the
            // ghosted ones, so each element lands in exactly one layer.
            if (layer.IsEnabled)
                diagramShapeElements = diagramShapeElements.Where(c => IsGhosted(c) == false);
            else
                diagramShapeElements = diagramShapeElements.Where(c => IsGhosted(c));

            foreach (XElement element in diagramShapeElements)
            {
                // Elements the factory does not recognise, or that are marked to be ignored, come
                // back null and are skipped rather than ending the sequence.
                IDiagramItem item = CreateDiagramItem(element);
                if (item == null)
                    continue;
                yield return item;
            }
        }

        /// <summary>
        /// Ends the deserialization of a graph.
        /// </summary>
        /// <param name="graph"></param>
        public void End(IGraphController graph)
        {
        }

        /// <summary>
        /// Determines if an element represents a ghosted item.
        /// </summary>
        /// <param name="element">The element.</param>
        public static bool IsGhosted(XElement element)
        {
            // A missing attribute means not ghosted; a present value that bool.Parse cannot read,
            // such as "1", throws.
            return element.Attribute(CoreSettings.TqY6QFTyYc(1354)) != null && bool.Parse(element.Attribute(CoreSettings.TqY6QFTyYc(1354)).Value);
        }

        /// <summary>
        /// Creates a diagram item from an xml element.
        /// </summary>
        /// <param name="element"></param>
        private IDiagramItem CreateDiagramItem(XElement element)
        {
            XName name = element.Name;

            IDiagramItem diagramItem = null;
            // The attribute is read without a null check, so every shape element must carry it;
            // the match is case-insensitive because the value is lowered first.
            bool ignore = element.Attribute(CoreSettings.TqY6QFTyYc(1372)).Value.ToLower().Contains(CoreSettings.TqY6QFTyYc(1384));

            if (name == CoreSettings.TqY6QFTyYc(1396))
            {
                XAttribute xAttribute = element.Attribute(CoreSettings.TqY6QFTyYc(1430));

                // A non-empty geometry attribute makes this a geometry item; an empty or missing
                // one falls through to the image check.
                if (xAttribute != null && xAttribute.Value != string.Empty)
                {
                    diagramItem = m_factory.CreateGeometryDiagramItem();
                }
                else
                {
                    if (element.Element(CoreSettings.TqY6QFTyYc(1450)) != null)
                    {
                        diagramItem = m_factory.CreateImageDiagramItem();

                        // An image element overrides the ignore marker, so images are always kept
                        // even when the marker is present.
                        ignore = false;
                    }
                }
            }
            else
                if (name == CoreSettings.TqY6QFTyYc(1464))
                {
                    diagramItem = m_factory.CreateParagraphDiagramItem();
                }
                else
                    if (name == CoreSettings.TqY6QFTyYc(1504))
                    {
                        diagramItem = m_factory.CreateScalableTextDiagramItem();
                    }
                    else
                        if (name == CoreSettings.TqY6QFTyYc(1542))
                        {
                            diagramItem = m_factory.CreateBarcodeDiagramItem();
                        }
                        else
                            if (name == CoreSettings.TqY6QFTyYc(1570))
                            {
                                diagramItem = m_factory.CreateScalableCurvedTextDiagramItem();
                            }

            // Ignored elements are skipped before Deserialize runs, so they never touch the
            // factory-built item's state.
            if (diagramItem == null || ignore)
                return null;

            ((ITacSerializable)diagramItem).Deserialize(new TacSerializationInfo(element));

            return diagramItem;
        }
    }

    /// <summary>
    /// Encapsulates serialization to Tac.
    /// </summary>
    public class TacSerializationInfo : XmlSerializationInfoBase
    {
        //Methods
        public TacSerializationInfo(XElement element)
            : base(element)
        {
        }

        public override System.Drawing.PointF ReadPointProperty(string name, bool normalize = true)
        {
            // Points are stored as "x;y" with invariant-culture numbers, for example "12.5;3"
            // gives (12.5, 3). The normalize flag has no effect in this format.
            string[] str = Element.Attribute(name).Value.Split(';');

            return new System.Drawing.PointF(float.Parse(str[0], CultureInfo.InvariantCulture), float.Parse(str[1], CultureInfo.InvariantCulture));
        }

        public override System.Drawing.SizeF ReadSizeProperty(string name, bool normalize = true)
        {
            // Sizes use the same "width;height" layout as points.
            string[] str = Element.Attribute(name).Value.Split(';');

            return new System.Drawing.SizeF(float.Parse(str[0], CultureInfo.InvariantCulture), float.Parse(str[1], CultureInfo.InvariantCulture));
        }

        public IBitmap GetImage()
        {
            // The element text is base64 image data, and the load is awaited synchronously so the
            // stream is still open while the bitmap is decoded.
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(Element.Value)))
            {
                var loadTask = BitmapLoader.Current.Load(memoryStream, null, null);
                loadTask.Wait();

                return loadTask.Result;
            }
        }
    }
}
