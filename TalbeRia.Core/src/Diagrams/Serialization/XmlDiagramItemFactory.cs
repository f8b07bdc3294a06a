using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Serialization
{
    /// <summary>
    /// Implements factory that know to create figures.
    /// </summary>
    public class XmlDiagramItemFactory : IItemFactory<IDiagramItem>
    {
        /// <summary>
        /// The factory that creates diagram items.
        /// </summary>
        readonly IDiagramItemFactory mFactory;


        /// <summary>
        /// Creates <see cref="XmlDiagramItemFactory"/> instance.
        /// </summary>
        /// <param name="factory">The graph factory that will be used to create items.</param>
        public XmlDiagramItemFactory(IDiagramItemFactory factory)
        {
            mFactory = factory;
        }

        /// <summary>
        /// Creates item based on element's name.
        /// </summary>
        /// <param name="elementName">The element name.</param>
        /// <returns>The created item, or null if the name is not recognized.</returns>
        public IDiagramItem CreateItem(string elementName)
        {
            IDiagramItem result = null;

            // Names are case-sensitive and must match the element names the items write; any other
            // name returns null, and loading skips it.
            switch (elementName)
            {
                case "Data":
                    result = mFactory.CreateGeometryDiagramItem();
                    break;
                case "Image":
                    result = mFactory.CreateImageDiagramItem();
                    break;
                case "barcodeDiagramItem":
                    result = mFactory.CreateBarcodeDiagramItem();
                    break;
                case "Symbol":
                    result = mFactory.CreateSymbolDiagramItem();
                    break;
                case "paragraph":
                    result = mFactory.CreateParagraphDiagramItem();
                    break;
                case "scalableText":
                    result = mFactory.CreateScalableTextDiagramItem();
                    break;
                case "text":
                    result = mFactory.CreateScalableCurvedTextDiagramItem();
                    break;
                case "group":
                    // "CompositeElement" and "group" are different kinds: composite and group items.
                    result = mFactory.CreatGroupDiagramItem();
                    break;
                case "CompositeElement":
                    result = mFactory.CreateCompositeDiagramItem();
                    break;
            }

            return result;
        }
    }
}
