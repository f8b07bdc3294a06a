/*
 * Creates WPF-backed diagram items for geometry, images, paragraphs, scalable text and curved
 * text, and plain composite and group items. Every method returns a new instance. All methods are
 * virtual, so a subclass can substitute its own item types. Symbol and barcode creation throw
 * NotSupportedException here and need such an override to work.
 */
namespace TalbeRia.Controls.Diagrams
{
    using TalbeRia.Controls.Diagrams.Visuals;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Items;
    using System;
    using System.Drawing;

    public class WpfDiagramItemFactory : IDiagramItemFactory
    {
        public virtual IGeometryDiagramItem CreateGeometryDiagramItem()
        {
            return new WpfGeometryDiagramItem();
        }

        public virtual IImageDiagramItem CreateImageDiagramItem()
        {
            return new WpfImageDiagramItem();
        }

        /// <summary>
        /// Both symbol overloads and both barcode overloads throw, whether or not bounds are
        /// passed, so callers must catch the exception or use an overriding subclass.
        /// </summary>
        public virtual ISymbolDiagramItem CreateSymbolDiagramItem()
        {
            throw new NotSupportedException();
        }

        public virtual ISymbolDiagramItem CreateSymbolDiagramItem(RectangleF bounds)
        {
            throw new NotSupportedException();
        }

        public virtual IBarcodeDiagramItem CreateBarcodeDiagramItem()
        {
            throw new NotSupportedException();
        }

        public virtual IBarcodeDiagramItem CreateBarcodeDiagramItem(RectangleF bounds)
        {
            throw new NotSupportedException();
        }

        public virtual IParagraphDiagramItem CreateParagraphDiagramItem()
        {
            return new WpfParagraphDiagramItem();
        }

        public virtual IScalableTextDiagramItem CreateScalableTextDiagramItem()
        {
            return new WpfScalableTextDiagramItem();
        }

        /// <summary>
        /// Unlike the other creators, this method and the group creator below return the core
        /// CompositeDiagramItem and GroupDiagramItem rather than a Wpf-prefixed type.
        /// </summary>
        public virtual ICompositeDiagramItem CreateCompositeDiagramItem()
        {
            return new CompositeDiagramItem();
        }

        public virtual IGroupDiagramItem CreatGroupDiagramItem()
        {
            return new GroupDiagramItem();
        }

        public virtual IScalableCurvedTextDiagramItem CreateScalableCurvedTextDiagramItem()
        {
            return new WpfScalableCurvedTextDiagramItem();
        }
    }
}
