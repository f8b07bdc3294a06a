/*
 * Lays out a diagram viewer's surface for WPF printing, one DocumentPage per requested page
 * number. The page count is taken from the diagram document the first time it is needed and kept.
 * For each page, a page-changed message carrying the page number is sent through the graph, then
 * the viewer's surface is measured and arranged into the printable area and returned as the page
 * visual, so every page is that same surface object.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Controls.Diagrams
{
    public class DiagramDocumentPaginator : DocumentPaginator
    {
        DiagramViewer diagram;
        Rect printableArea;
        int pageCount;
        System.Windows.Size pageSize;

        public DiagramDocumentPaginator(DiagramViewer diagram, Rect printableArea)
        {
            // -1 marks the count as not yet computed, so PageCount computes it on first read.
            pageCount = -1;
            this.printableArea = printableArea;
            this.diagram = diagram;
            PageSize = printableArea.Size;
        }

        public override bool IsPageCountValid
        {
            // This always reports the count as valid; the count is computed before it is returned.
            get { return true; }
        }
        public override int PageCount
        {
            get
            {
                if (pageCount == -1)
                    ComputePageCount();

                return pageCount;
            }
        }

        public override Size PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        /// <summary>
        /// When the document has no stored count, the count is computed and waited for before this
        /// returns. The long count is narrowed to int.
        /// </summary>
        public override void ComputePageCount()
        {
            // A positive count already stored on the document is reused without recomputing.
            pageCount = (int)diagram.Document.PageCount;
            if (pageCount <= 0)
                pageCount = (int)diagram.Document.ComputePageCount().GetAwaiter().GetResult();
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // Sent before layout so items can update for this page before the surface is arranged.
            var pageChanged = new PayloadMessage<long>(DiagramMessage.PageChangedMessageId, $"Changed to page {pageNumber}", pageNumber);
            diagram.Document.Graph.DispatchMessage(pageChanged);

            var content = GetPageContent(pageNumber);
            if (content == null)
                return DocumentPage.Missing;

            return new DocumentPage(content, PageSize, Rect.Empty, Rect.Empty);
        }

        protected Visual GetPageContent(int pageNumber)
        {
            var surface = diagram.Surface;
            if (surface == null)
                return null;

            // The surface is measured at its own size, then arranged into the printable area so
            // the page content fits it.
            surface.Measure(new System.Windows.Size(surface.Width, surface.Height));
            surface.Arrange(printableArea);
            surface.UpdateLayout();

            return surface;
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
