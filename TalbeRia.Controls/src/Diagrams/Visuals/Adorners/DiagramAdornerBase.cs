/*
 * Provides a base adorner on a diagram's surface that tracks the diagram's zoom and undoes the
 * zoom's scaling, so derived adorners draw at their own scale. The constructor binds DiagramZoom
 * to the diagram's Zoom, and each change of that value reaches the virtual OnDiagramZoomChanged
 * hook. GetDesiredTransform keeps only the translation of the layout transform, so derived classes
 * multiply coordinates by DiagramZoom themselves.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals.Adorners
{
    public abstract class DiagramAdornerBase : Adorner
    {
        public static readonly DependencyProperty DiagramZoomProperty =
            DependencyProperty.Register(nameof(DiagramZoom), typeof(double), typeof(DiagramAdornerBase), new PropertyMetadata(1.0, OnDiagramZoomChangedCore));

        protected Diagram diagram;

        /// <summary>
        /// Adorns the diagram's surface, where the tools register the adorner, and follows the
        /// diagram's zoom.
        /// </summary>
        protected DiagramAdornerBase(Diagram diagram)
            : base(diagram.Surface)
        {
            this.diagram = diagram;
            // DiagramZoom stays at its default of 1.0 until the binding delivers the diagram's
            // Zoom.
            SetBinding(DiagramZoomProperty, new Binding(nameof(DiagramViewer.Zoom)) { Source = diagram });
        }

        public double DiagramZoom
        {
            get { return (double) GetValue(DiagramZoomProperty); }
            set { SetValue(DiagramZoomProperty, value); }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // For a matrix scaled by 2 with offset (10,5), the result is the identity matrix with
            // offset (10,5): scale, rotation and skew are dropped and only the position is kept;
            // any other kind of transform goes to the base class unchanged.
            var matrix = transform as MatrixTransform;
            if (matrix == null) return base.GetDesiredTransform(transform);
            var result = Matrix.Identity;
            result.OffsetX = matrix.Matrix.OffsetX;
            result.OffsetY = matrix.Matrix.OffsetY;
            return new MatrixTransform(result);
        }

        /// <summary>
        /// Casts the sender and passes the old and new zoom to the overridable hook.
        /// </summary>
        private static void OnDiagramZoomChangedCore(DependencyObject sender, DependencyPropertyChangedEventArgs args)
            => (sender as DiagramAdornerBase).OnDiagramZoomChanged((double) args.OldValue, (double) args.NewValue);

        protected virtual void OnDiagramZoomChanged(double oldZoom, double newZoom)
        {
        }
    }
}
