/*
 * Presents a diagram document inside a templated scroll viewer and keeps the surface size, zoom
 * and scroll viewport in step with the document and its graph controller in both directions.
 * Document changes wire the graph's size, viewport and message events to this control, and
 * property callbacks push local edits back to the document. The shared flag mLockSurfaceResizeLoop
 * is raised around each write that would otherwise echo straight back through the opposite
 * handler. The template and the document can arrive in either order, so both OnApplyTemplate and
 * OnDocumentChanged assign the surface's layer source. The control can also export the surface as
 * a bitmap or as a PDF of rasterized pages.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Core.Diagrams.Collections;
using TalbeRia.Core.Diagrams.Messaging;
using System;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Model;
using DocumentPaginator = System.Windows.Documents.DocumentPaginator;
using DocumentPage = System.Windows.Documents.DocumentPage;

namespace TalbeRia.Controls
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_Surface", Type = typeof(DiagramSurface))]
    public class DiagramViewer : Control, IDiagramDocumentPresenter
    {
        /// <summary>
        /// Bounds used by CoerceZoom and the zoom commands, so Zoom never leaves 0.05 to 10
        /// whatever value is assigned.
        /// </summary>
        public const double MaxZoom = 10, MinZoom = 0.05;

        public static readonly DependencyProperty SurfaceBackgroundProperty = DependencyProperty.Register("SurfaceBackground", typeof(Brush), typeof(DiagramViewer), new PropertyMetadata());
        /// <summary>
        /// NaN until a document supplies its surface area size; edits made before a graph exists
        /// are not forwarded to the document.
        /// </summary>
        public static readonly DependencyProperty SurfaceWidthProperty = DependencyProperty.Register("SurfaceWidth", typeof(double), typeof(DiagramViewer), new PropertyMetadata(double.NaN, OnSurfaceWidthChanged));
        public static readonly DependencyProperty SurfaceHeightProperty = DependencyProperty.Register("SurfaceHeight", typeof(double), typeof(DiagramViewer), new PropertyMetadata(double.NaN, OnSurfaceHeightChanged));
        /// <summary>
        /// Defaults to 1.0, which is the value Zoom returns to when ClearValue is called on it.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(DiagramViewer), new PropertyMetadata(1.0, OnZoomChanged, CoerceZoom));
        public static readonly DependencyProperty ZoomToFitProperty = DependencyProperty.Register("ZoomToFit", typeof(bool), typeof(DiagramViewer), new PropertyMetadata(false, OnZoomToFitChanged));
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(DiagramDocument), typeof(DiagramViewer), new PropertyMetadata(OnDocumentChanged));
        public static readonly DependencyProperty ScrollViewerStyleProperty = DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(DiagramViewer), new PropertyMetadata());

        /// <summary>
        /// Read-only from outside; only graph messages set it, and each change rebuilds or drops
        /// DiagramCache.
        /// </summary>
        private static readonly DependencyPropertyKey IsPrintingPropertyKey = DependencyProperty.RegisterReadOnly("IsPrinting", typeof(bool), typeof(DiagramViewer), new PropertyMetadata(OnIsPrintingChanged));
        public static readonly DependencyProperty IsPrintingProperty = IsPrintingPropertyKey.DependencyProperty;

        /// <summary>
        /// Holds a frozen snapshot of the scroll viewer while printing and is null otherwise.
        /// </summary>
        private static readonly DependencyPropertyKey DiagramCachePropertyKey = DependencyProperty.RegisterReadOnly("DiagramCache", typeof(ImageSource), typeof(DiagramViewer), new PropertyMetadata());
        public static readonly DependencyProperty DiagramCacheProperty = DiagramCachePropertyKey.DependencyProperty;

        private DiagramSurface mSurface;
        private ScrollViewer mScrollViewer;
        private IGraphController mGraph;
        /// <summary>
        /// Raised while this control writes a value that the document or graph will report back, so
        /// that the echoed change is ignored instead of being written again.
        /// </summary>
        private bool mLockSurfaceResizeLoop;

        static DiagramViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramViewer), new FrameworkPropertyMetadata(typeof(DiagramViewer)));
        }

        /// <summary>
        /// Zoom commands are handled on this control, and every size change re-fits the zoom when
        /// ZoomToFit is on.
        /// </summary>
        public DiagramViewer()
        {
            CommandBindings.Add(new CommandBinding(DiagramCommands.ZoomInCommand, OnCommandZoomIn));
            CommandBindings.Add(new CommandBinding(DiagramCommands.ZoomOutCommand, OnCommandZoomOut));
            CommandBindings.Add(new CommandBinding(DiagramCommands.ZoomCommand, OnCommandZoom));
            SizeChanged += OnSizeChanged;

            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
        }

        public Brush SurfaceBackground
        {
            get { return (Brush)GetValue(SurfaceBackgroundProperty); }
            set { SetValue(SurfaceBackgroundProperty, value); }
        }

        public double SurfaceWidth
        {
            get { return (double)GetValue(SurfaceWidthProperty); }
            set { SetValue(SurfaceWidthProperty, value); }
        }

        public double SurfaceHeight
        {
            get { return (double)GetValue(SurfaceHeightProperty); }
            set { SetValue(SurfaceHeightProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public bool ZoomToFit
        {
            get { return (bool)GetValue(ZoomToFitProperty); }
            set { SetValue(ZoomToFitProperty, value); }
        }

        public DiagramDocument Document
        {
            get { return (DiagramDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        public bool IsPrinting
        {
            get { return (bool)GetValue(IsPrintingProperty); }
        }

        public ImageSource DiagramCache
        {
            get { return (ImageSource)GetValue(DiagramCacheProperty); }
        }

        public DiagramSurface Surface
        {
            get { return mSurface; }
        }

        /// <summary>
        /// Null until a document has supplied a graph controller.
        /// </summary>
        public IReadOnlyDiagramLayerCollection Layers
        {
            get
            {
                if (mGraph == null)
                    return null;

                return mGraph.Layers;
            }
        }

        protected IGraphController Graph
        {
            get { return mGraph; }
        }

        /// <summary>
        /// Uses the whole surface, from the origin to SurfaceWidth by SurfaceHeight, as the
        /// printable area.
        /// </summary>
        public DocumentPaginator CreateDocumentPaginator()
        {
            return CreateDocumentPaginator(new Rect(0, 0, SurfaceWidth, SurfaceHeight));
        }

        public DocumentPaginator CreateDocumentPaginator(Rect printableArea)
        {
            return new DiagramDocumentPaginator(this, printableArea);
        }

        /// <summary>
        /// Returns null when the surface is too small to render; otherwise the bitmap is frozen
        /// when possible so it can be used from other threads.
        /// </summary>
        public BitmapSource ExportAsImage()
        {
            RenderTargetBitmap renderBitmap = RenderDiagram();

            if (renderBitmap != null && renderBitmap.CanFreeze)
                renderBitmap.Freeze();

            return renderBitmap;
        }

        /// <summary>
        /// Each paginator page is rasterized and placed alone in its own zero-margin section whose
        /// page size equals the surface size, and the resulting document is written to filename by
        /// the PDF format provider.
        /// </summary>
        public Task ExportAsPDF(string filename)
        {
            DocumentPaginator paginator = CreateDocumentPaginator();

            // The export work is handed to DiagramViewerUtils.Print as a callback that receives
            // the paginator.
            return DiagramViewerUtils.Print(this, paginator, docPaginator =>
            {
                RadDocument document = new RadDocument();
                for (int i = 0; i < docPaginator.PageCount; i++)
                {
                    var renderPage = RenderPage(docPaginator.GetPage(i));

                    var source = CreateBitmapFromRenderTargetBitmap(renderPage);

                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Add(new ImageInline(source));

                    Section section = new Section();
                    section.PageSize = new Size(SurfaceWidth, SurfaceHeight);
                    section.PageMargin = new Telerik.Windows.Documents.Layout.Padding(0);
                    section.Blocks.Add(paragraph);

                    document.Sections.Add(section);
                }

                PdfFormatProvider provider = new PdfFormatProvider();
                using (System.IO.FileStream fs = System.IO.File.Create(filename))
                {
                    provider.Export(document, fs);
                }
            });
        }

        /// <summary>
        /// Draws a fixed red notice centered on the bitmap; for an 800 by 600 bitmap and text 400
        /// wide and 40 high the origin is (200, 280).
        /// </summary>
        private void WriteVectorImage(RenderTargetBitmap bitmap)
        {
            FormattedText formattedText = new FormattedText("This image contains vector graphics.",
                System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface("Global Sans Serif"), 28, Brushes.Red);

            DrawingVisual drawingVisual = new DrawingVisual();
            Point renderOrigin = new Point((bitmap.Width / 2) - (formattedText.Width / 2), (bitmap.Height / 2) - (formattedText.Height / 2));
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawText(formattedText, renderOrigin);
            }

            bitmap.Render(drawingVisual);
        }

        /// <summary>
        /// Copies the rendered pixels into a byte buffer with row stride lol and writes them into a
        /// writable bitmap of the same size, DPI and pixel format.
        /// </summary>
        private static WriteableBitmap CreateBitmapFromRenderTargetBitmap(RenderTargetBitmap render)
        {
            // Bits per pixel plus 7, divided by 8, rounds the pixel size up to whole bytes.
            int lol = render.PixelWidth * (render.Format.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[lol * render.PixelHeight];

            render.CopyPixels(pixels, lol, 0);

            WriteableBitmap source = new WriteableBitmap(render.PixelWidth, render.PixelHeight, render.DpiX, render.DpiY, render.Format, null);
            source.WritePixels(new Int32Rect(0, 0, render.PixelWidth, render.PixelHeight), pixels, lol, 0);

            return source;
        }

        /// <summary>
        /// Covers the case where Document was set before the template was applied, when
        /// OnDocumentChanged had no surface to fill.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            mScrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if (mScrollViewer != null)
                mScrollViewer.ScrollChanged += OnScrollChanged;

            mSurface = GetTemplateChild("PART_Surface") as DiagramSurface;
            if (mSurface != null)
            {
                // Each layer is shown through its WPF visual, and the proxy keeps the surface's
                // items following the document's layer collection.
                if (Document != null)
                    mSurface.ItemsSource = new ObservableCollectionProxy<IDiagramLayer, UIElement>(Document.Layers, c => (c as TalbeRia.Controls.Diagrams.Visuals.WpfDiagramLayer).Visual);
            }
        }

        /// <summary>
        /// Picks the smaller of the width and height ratios so the whole surface fits; with a 1000
        /// by 500 viewer, a 2000 by 2000 surface and 0.99, this gives min(0.495, 0.2475) = 0.2475.
        /// A zero surface size yields infinity or NaN, which callers must filter.
        /// </summary>
        public double CalculateZoomToFit(double fitPercentage = 1.0)
        {
            double zoomWidth = (ActualWidth * fitPercentage) / SurfaceWidth;
            double zoomHeiht = (ActualHeight * fitPercentage) / SurfaceHeight;

            return Math.Min(zoomWidth, zoomHeiht);
        }

        /// <summary>
        /// Detaches everything tied to the old document before attaching the new one, so the
        /// graph's events never reach two documents at once.
        /// </summary>
        protected virtual void OnDocumentChanged(DiagramDocument oldDocument, DiagramDocument newDocument)
        {
            if (oldDocument != null)
            {
                // Expects mGraph to still hold the old document's graph at this point.
                mGraph.SurfaceAreaSizeChanged -= OnSurfaceAreaSizeChanged;
                mGraph.ViewportChanged -= OnViewportChanged;
                mGraph.MessageReceived -= OnGraphMessageReceived;

                mGraph = null;
                if (mSurface != null)
                {
                    mSurface.RemoveLogicalChildren(mSurface.ItemsSource);
                    mSurface.ItemsSource = null;
                }

                oldDocument.Presenter = null;
                // Removes any locally set zoom, so the new document starts from the default value
                // rather than the previous document's zoom.
                ClearValue(ZoomProperty);
            }

            if (newDocument != null)
            {
                // The lock stops OnSurfaceWidthChanged and OnSurfaceHeightChanged from writing
                // these values straight back into the document they came from.
                mLockSurfaceResizeLoop = true;
                SurfaceWidth = newDocument.SurfaceAreaSize.Width;
                SurfaceHeight = newDocument.SurfaceAreaSize.Height;
                mLockSurfaceResizeLoop = false;

                newDocument.Presenter = this;

                mGraph = newDocument.Graph;
                // Runs once mGraph is set, so OnZoomChanged pushes the fitted zoom to the new
                // document.
                if (ZoomToFit)
                    UpdateZoomToFitValue();
                mGraph.SurfaceAreaSizeChanged += OnSurfaceAreaSizeChanged;
                if (mScrollViewer != null)
                {
                    // The current scroll position is pushed to the new graph under the lock so
                    // that any viewport change it reports does not scroll the viewer again.
                    mLockSurfaceResizeLoop = true;
                    mGraph.Viewport = new System.Drawing.RectangleF((float)mScrollViewer.HorizontalOffset, (float)mScrollViewer.VerticalOffset, (float)mScrollViewer.ViewportWidth, (float)mScrollViewer.ViewportHeight);
                    mLockSurfaceResizeLoop = false;
                }
                mGraph.ViewportChanged += OnViewportChanged;
                mGraph.MessageReceived += OnGraphMessageReceived;

                if (mSurface != null)
                {
                    mSurface.ItemsSource = new ObservableCollectionProxy<IDiagramLayer, UIElement>(newDocument.Layers, c => (c as TalbeRia.Controls.Diagrams.Visuals.WpfDiagramLayer).Visual);
                }
            }
        }

        /// <summary>
        /// Forwards a width edit to the document while keeping its height; skipped while the lock
        /// is up or before a graph exists.
        /// </summary>
        private static void OnSurfaceWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramViewer viewer = d as DiagramViewer;
            if (viewer == null || viewer.mGraph == null || viewer.mLockSurfaceResizeLoop)
                return;

            float value = Convert.ToSingle(e.NewValue);
            // If the document reports this through SurfaceAreaSizeChanged,
            // OnSurfaceAreaSizeChanged raises the lock before writing the size back, which ends
            // the loop.
            viewer.Document.SurfaceAreaSize = new System.Drawing.SizeF(value, viewer.Document.SurfaceAreaSize.Height);

            if (viewer.ZoomToFit)
                viewer.UpdateZoomToFitValue();
        }

        private static void OnSurfaceHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramViewer viewer = d as DiagramViewer;
            if (viewer == null || viewer.mGraph == null || viewer.mLockSurfaceResizeLoop)
                return;

            float value = Convert.ToSingle(e.NewValue);
            viewer.Document.SurfaceAreaSize = new System.Drawing.SizeF(viewer.Document.SurfaceAreaSize.Width, value);

            if (viewer.ZoomToFit)
                viewer.UpdateZoomToFitValue();
        }

        /// <summary>
        /// The document stores zoom as a float, so the already coerced value is narrowed here.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramViewer viewer = d as DiagramViewer;
            if (viewer == null || viewer.mGraph == null)
                return;

            viewer.Document.Zoom = Convert.ToSingle(e.NewValue);
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DiagramViewer).OnDocumentChanged(e.OldValue as DiagramDocument, e.NewValue as DiagramDocument);
        }

        /// <summary>
        /// Turning fit off clears the local zoom, so Zoom falls back to its non-local value, 1.0 by
        /// default.
        /// </summary>
        private static void OnZoomToFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                (d as DiagramViewer).UpdateZoomToFitValue();
            else
                (d as DiagramViewer).ClearValue(ZoomProperty);
        }

        /// <summary>
        /// The snapshot is taken when printing starts so something can show the diagram's current
        /// view while the graph is being prepared for print.
        /// </summary>
        private static void OnIsPrintingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramViewer viewer = d as DiagramViewer;
            ImageSource diagramCache = (bool)e.NewValue ? viewer.CreateDiagramCache() : null;

            viewer.SetValue(DiagramCachePropertyKey, diagramCache);
        }

        /// <summary>
        /// Sets an absolute zoom from the command parameter, or 0.1 when none is given, clamped to
        /// the allowed range.
        /// </summary>
        private void OnCommandZoom(object sender, ExecutedRoutedEventArgs e)
        {
            var viewer = sender as DiagramViewer;
            if (viewer?.Surface == null)
                return;

            viewer.Zoom = Clamp(Convert.ToDouble(e.Parameter ?? 0.1), DiagramViewer.MinZoom, DiagramViewer.MaxZoom);
        }

        private void OnCommandZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            var viewer = sender as DiagramViewer;
            if (viewer?.Surface == null)
                return;

            // Adds the step to the current zoom; from 9.95 a step of 0.1 is clamped to 10.
            viewer.Zoom = Clamp(viewer.Zoom + Convert.ToDouble(e.Parameter ?? 0.1), DiagramViewer.MinZoom, DiagramViewer.MaxZoom);
        }

        private void OnCommandZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            var viewer = sender as DiagramViewer;
            if (viewer?.Surface == null)
                return;

            // Subtracts the step; from 0.1 a step of 0.1 would reach 0 and is clamped to 0.05.
            viewer.Zoom = Clamp(viewer.Zoom - Convert.ToDouble(e.Parameter ?? 0.1), DiagramViewer.MinZoom, DiagramViewer.MaxZoom);
        }

        /// <summary>
        /// The 0.99 factor leaves a small margin, and infinite, NaN or non-positive results, as
        /// from a zero-sized surface or viewer, leave Zoom unchanged.
        /// </summary>
        private void UpdateZoomToFitValue()
        {
            double currentZoomToFit = CalculateZoomToFit(0.99);
            if (!double.IsInfinity(currentZoomToFit) && !double.IsNaN(currentZoomToFit) && currentZoomToFit > 0)
                Zoom = currentZoomToFit;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ZoomToFit)
                UpdateZoomToFitValue();
        }

        /// <summary>
        /// Copies the graph's size into the dependency properties under the lock so the width and
        /// height callbacks do not send it back.
        /// </summary>
        private void OnSurfaceAreaSizeChanged(System.Drawing.SizeF value)
        {
            mLockSurfaceResizeLoop = true;
            SurfaceWidth = value.Width;
            SurfaceHeight = value.Height;
            mLockSurfaceResizeLoop = false;

            if (ZoomToFit)
                UpdateZoomToFitValue();
        }

        /// <summary>
        /// Scrolls the viewer to follow a viewport set by the graph, but ignores changes this
        /// control caused itself while the lock was up; the offsets are compared first so an
        /// unchanged axis is not scrolled.
        /// </summary>
        private void OnViewportChanged(System.Drawing.RectangleF value)
        {
            if (mScrollViewer == null || mLockSurfaceResizeLoop)
                return;

            if (mScrollViewer.HorizontalOffset != value.X)
                mScrollViewer.ScrollToHorizontalOffset(value.X);

            if (mScrollViewer.VerticalOffset != value.Y)
                mScrollViewer.ScrollToVerticalOffset(value.Y);
        }

        /// <summary>
        /// A prepare-for-print message turns IsPrinting on, and a later state-restored message
        /// turns it off; the restore message is ignored when not printing.
        /// </summary>
        private void OnGraphMessageReceived(DiagramMessage s)
        {
            if (s.Id == DiagramMessage.PreparingForPrintMessageId)
                SetValue(IsPrintingPropertyKey, true);

            if (IsPrinting && s.Id == DiagramMessage.StateResoredMessageId)
                SetValue(IsPrintingPropertyKey, false);
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged is a routed event, so the source check ignores scroll viewers nested
            // inside the surface.
            if (mGraph == null || e.Source != mScrollViewer)
                return;

            // Under the lock, the viewport the graph reports back is not applied to the scroll
            // viewer a second time.
            mLockSurfaceResizeLoop = true;
            mGraph.Viewport = new System.Drawing.RectangleF((float)e.HorizontalOffset, (float)e.VerticalOffset, (float)e.ViewportWidth, (float)e.ViewportHeight);
            mLockSurfaceResizeLoop = false;
        }

        /// <summary>
        /// Renders the visible scroll viewer at 96 DPI into a bitmap of its actual size, truncated
        /// to whole pixels, and freezes it; returns null before the template is applied.
        /// </summary>
        private BitmapSource CreateDiagramCache()
        {
            if (mScrollViewer == null)
                return null;

            var renderBitmap = new RenderTargetBitmap((int)mScrollViewer.ActualWidth, (int)mScrollViewer.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            var sourceVisual = new DrawingVisual();

            using (var context = sourceVisual.RenderOpen())
            {
                var brush = new VisualBrush(mScrollViewer);
                context.DrawRectangle(brush, null, new Rect(new Point(), new Size(renderBitmap.PixelWidth, renderBitmap.PixelHeight)));
            }

            renderBitmap.Render(sourceVisual);
            renderBitmap.Freeze();

            return renderBitmap;
        }

        /// <summary>
        /// Used as the Zoom coerce callback, so every assigned value, including bindings, is held
        /// between MinZoom and MaxZoom.
        /// </summary>
        private static object CoerceZoom(DependencyObject d, object value)
        {
            return Clamp((double)value, MinZoom, MaxZoom);
        }

        /// <summary>
        /// A NaN or infinite bound is skipped, leaving that side unbounded; for example Clamp(12,
        /// 0.05, double.PositiveInfinity) returns 12.
        /// </summary>
        private static double Clamp(double value, double min = MinZoom, double max = MaxZoom)
        {
            if (!double.IsNaN(min) && !double.IsInfinity(min))
            {
                value = Math.Max(min, value);
            }

            if (!double.IsNaN(max) && !double.IsInfinity(max))
            {
                value = Math.Min(max, value);
            }

            return value;
        }

        /// <summary>
        /// Returns null when either virtualized dimension is 1 or less; otherwise the surface is
        /// painted through a visual brush at its full surface size and 96 DPI, not just the visible
        /// part.
        /// </summary>
        private RenderTargetBitmap RenderDiagram()
        {
            if (Surface.VirtualizedWidth <= 1 || Surface.VirtualizedHeight <= 1)
                return null;

            var renderBitmap = new RenderTargetBitmap((int)Surface.SurfaceWidth, (int)Surface.SurfaceHeight, 96, 96, PixelFormats.Pbgra32);
            var sourceVisual = new DrawingVisual();

            using (DrawingContext context = sourceVisual.RenderOpen())
            {
                var brush = new VisualBrush(Surface);
                var surfaceRect = new Rect(new Point(), new Size(renderBitmap.PixelWidth, renderBitmap.PixelHeight));
                context.DrawRectangle(brush, null, surfaceRect);
            }

            renderBitmap.Render(sourceVisual);             
            return renderBitmap;
        }

        /// <summary>
        /// Rasterizes one paginator page at its own size, truncated to whole pixels, by stretching
        /// a brush of the page's visual over the bitmap.
        /// </summary>
        private static RenderTargetBitmap RenderPage(DocumentPage page)
        {
            var render = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual sourceVisual = new DrawingVisual();

            using (DrawingContext context = sourceVisual.RenderOpen())
            {
                var brush = new VisualBrush(page.Visual);
                var surfaceRect = new Rect(new Point(), new Size(render.PixelWidth, render.PixelHeight));
                context.DrawRectangle(brush, null, surfaceRect);
            }

            render.Render(sourceVisual);

            return render;
        }
    }
}
