/*
 * Draws a dashed gray selection rectangle over a diagram. BandBounds holds the rectangle in
 * unzoomed coordinates, and a change to it or to the zoom makes SetActualBounds scale it into
 * ActualBandBounds. That read-only property affects rendering, so each new value redraws the band.
 */
using System.Windows;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals.Adorners
{
    public class RubberbandAdorner : DiagramAdornerBase
    {
        public static readonly DependencyProperty BandBoundsProperty =
            DependencyProperty.Register(
                nameof(BandBounds), typeof(Rect), typeof(RubberbandAdorner), new PropertyMetadata(Rect.Empty, OnBandBoundsChanged));

        /// <summary>
        /// Only this class holds the key, so only SetActualBounds can write the scaled bounds.
        /// </summary>
        private static readonly DependencyPropertyKey ActualBandBoundsPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ActualBandBounds), typeof(Rect), typeof (RubberbandAdorner),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ActualBandBoundsProperty =
            ActualBandBoundsPropertyKey.DependencyProperty;

        private Pen _blackDashPen;

        public RubberbandAdorner(Diagram diagram) : base(diagram)
        {
            _blackDashPen = new Pen(Brushes.Gray, 1);
            // Dashes of 3 on and 3 off, in pen widths, starting with an offset of 1.
            _blackDashPen.DashStyle = new DashStyle(new double[] { 3, 3 }, 1);
            _blackDashPen.Freeze();
        }

        public Rect BandBounds
        {
            get { return (Rect) GetValue(BandBoundsProperty); }
            set { SetValue(BandBoundsProperty, value); }
        }

        public Rect ActualBandBounds => (Rect) GetValue(ActualBandBoundsProperty);

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // The transparent fill is drawn together with the dashed outline.
            dc.DrawRectangle(Brushes.Transparent, _blackDashPen, ActualBandBounds);
        }

        protected override void OnDiagramZoomChanged(double oldZoom, double newZoom)
        {
            SetActualBounds();
        }

        private static void OnBandBoundsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as RubberbandAdorner).SetActualBounds();
        }

        /// <summary>
        /// For BandBounds (10,20,30,40) at zoom 1.5, the result is (15,30,45,60). An empty rect is
        /// passed through unchanged, because its negative-infinity size would make the Rect
        /// constructor throw.
        /// </summary>
        void SetActualBounds()
        {
            var actual = BandBounds;
            if (!actual.IsEmpty)
            {
                var zoom = DiagramZoom;
                actual = new Rect(actual.X * zoom, actual.Y * zoom, actual.Width * zoom, actual.Height * zoom);
            }
            SetValue(ActualBandBoundsPropertyKey, actual);
        }
    }
}
