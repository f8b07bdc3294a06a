/*
 * Converts a single diagram item to and from a DataObject that holds the item's XML as Unicode
 * text. In both directions the injected item factory is wrapped in an XmlDiagramItemFactory and
 * paired with the symbol factory inside an XmlSerializationInfo. That info object then writes the
 * item into one XElement, or rebuilds the item from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using System.Windows;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Controls.Diagrams.Serialization
{
    public class XmlItemSerializationContext : IItemSerializationContext
    {
        [NotNull]
        private readonly IDiagramItemFactory _factory;
        [NotNull]
        private readonly ISymbolFactory _symbolFactory;

        public XmlItemSerializationContext([NotNull] IDiagramItemFactory factory,
            [NotNull] ISymbolFactory symbolFactory)
        {
            _factory = factory;
            _symbolFactory = symbolFactory;
        }

        public IDataObject Serialize(IDiagramItem item)
        {
            if (item == null)
                return null;

            // The root element takes the item's own element name, and the item then writes its
            // content into that element itself.
            var xml = new XElement(item.ElementName);
            var xmlSerializationInfo = new XmlSerializationInfo(new XmlDiagramItemFactory(_factory), _symbolFactory, xml);
            item.Serialize(xmlSerializationInfo);
            return new DataObject(DataFormats.UnicodeText, xml.ToString());
        }

        [ExcludeFromCodeCoverage]
        public IDiagramItem Deserialize(IDataObject item)
        {
            if (item == null)
                return null;

            var xml = item.GetData(DataFormats.UnicodeText) as string;
            XElement element = null;
            // Null data, non-string data and malformed XML all make Parse throw, and each of these
            // cases ends as a null result.
            try
            {
                element = XElement.Parse(xml);
            }
            catch (Exception)
            {
            }

            if (element == null)
                return null;

            var status = new XmlSerializationInfo(new XmlDiagramItemFactory(_factory), _symbolFactory, element);
            // A rebuilt object that is not an IDiagramItem also yields null.
            return status.DeserializeDiagramItem() as IDiagramItem;
        }
    }
}
