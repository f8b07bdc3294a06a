using System.IO;
using System.Windows;
using System.Windows.Media;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls
{
    /// <summary>
    /// Shows an SVG picture, given as content or as a symbol whose content is loaded, drawn by the
    /// SVG renderer at its own size. With SubstitudeContentForeground set, every visible brush of
    /// the picture is replaced by Foreground.
    /// </summary>
    public class SvgElement : FrameworkElement, ISvgHost
    {
        private string _svgContent;
        private ISymbol _symbol;
        private SolidColorBrush _foreground;
        private bool _substitudeContentForeground;
        private DrawingGroup _drawing;

        public string SvgContent
        {
            get { return _svgContent; }
            set
            {
                _svgContent = value;
                UpdateDrawing();
            }
        }

        public ISymbol Symbol
        {
            get { return _symbol; }
            set
            {
                _symbol = value;
                LoadSymbolContent(value);
            }
        }

        public SolidColorBrush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                UpdateDrawing();
            }
        }

        public bool SubstitudeContentForeground
        {
            get { return _substitudeContentForeground; }
            set
            {
                _substitudeContentForeground = value;
                UpdateDrawing();
            }
        }

        public UIElement Host => this;

        protected override Size MeasureOverride(Size availableSize)
        {
            // The desired size is the picture's own bounds; the available size is ignored.
            return _drawing?.Bounds.Size ?? Size.Empty;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_drawing == null)
                return;

            // The picture's top-left corner is drawn at the element's origin.
            var bounds = _drawing.Bounds;
            // For example, bounds at (10, 5) are shifted by (-10, -5).
            drawingContext.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
            drawingContext.DrawDrawing(_drawing);
            drawingContext.Pop();
        }

        /// <summary>
        /// The content arrives later; a symbol replaced in the meantime keeps its own content.
        /// </summary>
        private async void LoadSymbolContent(ISymbol symbol)
        {
            // A null symbol yields null content, which clears the picture.
            var content = symbol == null ? null : await symbol.GetContent();
            if (ReferenceEquals(symbol, _symbol))
                SvgContent = content;
        }

        private void UpdateDrawing()
        {
            // Cleared first, so empty content leaves nothing to measure or draw.
            _drawing = null;
            if (!string.IsNullOrEmpty(_svgContent))
            {
                // Every property change parses the whole SVG again. Turning substitution off
                // restores the original colors only because of this fresh parse.
                using (var reader = new FileSvgReader(false, false, (DirectoryInfo)null, new WpfDrawingSettings()))
                using (var stream = IOUtils.ReadString(_svgContent))
                {
                    _drawing = reader.Read(stream);
                }

                if (_substitudeContentForeground && _foreground != null)
                    Recolor(_drawing, _foreground);
            }

            // A change of content can change the size, so measure and render are both invalidated.
            InvalidateMeasure();
            InvalidateVisual();
        }

        private static void Recolor(DrawingGroup group, Brush brush)
        {
            foreach (var child in group.Children)
            {
                if (child is DrawingGroup inner)
                {
                    Recolor(inner, brush);
                }
                else if (child is GeometryDrawing geometry)
                {
                    if (IsPainted(geometry.Brush))
                        geometry.Brush = brush;
                    // The new pen keeps only the brush and thickness; caps, joins and dashes of
                    // the old pen are dropped.
                    if (geometry.Pen != null && IsPainted(geometry.Pen.Brush))
                        geometry.Pen = new Pen(brush, geometry.Pen.Thickness);
                }
            }
        }

        private static bool IsPainted(Brush brush)
        {
            // Null or fully transparent solid brushes stay as they are. Any other brush counts as
            // painted, whatever its opacity.
            return brush != null && !(brush is SolidColorBrush solid && solid.Color.A == 0);
        }
    }
}
