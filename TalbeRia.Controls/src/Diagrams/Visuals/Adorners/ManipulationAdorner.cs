/*
 * Draws the handles around the current selection and switches between two handle sets. The line
 * chrome is used when the selection is a single geometry item whose Data is a LineGeometry. The
 * geometry chrome is used for every other non-empty selection. SetSelectionBinding binds
 * visibility and ChromeBounds to the selection and watches it for collection changes. Each change
 * re-picks the chrome and then recomputes ActualChromeBounds, which ArrangeOverride uses to place
 * the visible chrome. Zoom is applied to coordinates in UpdateBoundsProperty rather than through
 * the render transform, so a zoom change only triggers a recompute.
 */
#region

using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Core;
using TalbeRia.Shared;
using Splat;
using TalbeRia.Core.Diagrams.Base;
using System.Windows.Media;

#endregion

namespace TalbeRia.Controls.Diagrams.Visuals.Adorners
{
    public class ManipulationAdorner : DiagramAdornerBase
    {
        #region Fields

        /// <summary>
        /// Bounds of the selection in diagram units, bound to the item's Bounds. Every change
        /// picks the chrome again and recomputes ActualChromeBounds.
        /// </summary>
        public static readonly DependencyProperty ChromeBoundsProperty = DependencyProperty.Register(
            nameof(ChromeBounds), typeof (RectangleF), typeof (ManipulationAdorner),
            new PropertyMetadata(ChromeBoundsChanged));

        /// <summary>
        /// Written only by UpdateBoundsProperty, in zoomed surface units; AffectsRender makes every
        /// new value trigger a re-render.
        /// </summary>
        private static readonly DependencyPropertyKey ActualChromeBoundsKey =
            DependencyProperty.RegisterReadOnly(
                nameof(ActualChromeBounds), typeof (Rect), typeof (ManipulationAdorner),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ActualChromeBoundsProperty = ActualChromeBoundsKey.DependencyProperty;

        /// <summary>
        /// Both chromes stay children at all times; only the active one is made visible by the
        /// Chrome setter.
        /// </summary>
        private readonly VisualCollection _visuals;

        private IManipulationChrome _geometryChrome;

        private IManipulationChrome _lineChrome;

        private IManipulationChrome _chrome;

        private bool _isLineSelected;

        private ICompositeDiagramItem _item;

        /// <summary>
        /// Raised with the old and the new chrome whenever the Chrome setter switches chromes,
        /// including to or from null.
        /// </summary>
        private Action<IManipulationChrome, IManipulationChrome> _chromeChanged;

        #endregion Fields

        #region Constructors

        public ManipulationAdorner(Diagram diagram)
            : base(diagram)
        {
            SnapsToDevicePixels = true;

            _geometryChrome = new ManipulationChrome();
            _lineChrome = new LineManipulationChrome();

            _visuals = new VisualCollection(this);
            _visuals.Add(_geometryChrome as Visual);
            _visuals.Add(_lineChrome as Visual);
        }

        #endregion

        #region Events

        public event Action<IManipulationChrome, IManipulationChrome> ChromeChanged
        {
            add { _chromeChanged += value; }
            remove { _chromeChanged -= value; }
        }

        #endregion

        #region Properties

        public RectangleF ChromeBounds
        {
            get { return (RectangleF) GetValue(ChromeBoundsProperty); }
            set { SetValue(ChromeBoundsProperty, value); }
        }

        public Rect ActualChromeBounds => (Rect) GetValue(ActualChromeBoundsProperty);

        public bool IsSelectionLine => _isLineSelected;

        public IManipulationChrome Chrome
        {
            get { return _chrome; }
            private set
            {
                if (_chrome == value)
                    return;

                // Collapsing the previous chrome before showing the new one means at most one
                // chrome switched by this setter is visible.
                if (_chrome != null)
                    (_chrome as FrameworkElement).Visibility = Visibility.Collapsed;

                var old = _chrome;
                _chrome = value;

                if (_chrome != null)
                    (_chrome as FrameworkElement).Visibility = Visibility.Visible;

                InvalidateVisual();

                _chromeChanged?.Invoke(old, _chrome);
            }
        }

        protected override int VisualChildrenCount => _visuals.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Only the translation of a matrix transform is kept, so the zoom scale is not applied to
        /// the chrome; zoom is applied to coordinates in UpdateBoundsProperty instead.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var transf = transform as MatrixTransform;
            if (transf == null)
                return base.GetDesiredTransform(transform);

            var matrix = Matrix.Identity;
            matrix.OffsetX = transf.Matrix.OffsetX;
            matrix.OffsetY = transf.Matrix.OffsetY;

            return new MatrixTransform(matrix);
        }

        public void SetSelectionBinding(ICompositeDiagramItem item)
        {
            _item = item;

            // Visibility follows Count: the count is compared with 0 by GreatherThanConverter, and
            // the result goes through BooleanToVisibilityMultiValueConverter.
            SetBinding(VisibilityProperty, Get_ItemVisibilityBinding(item));
            SetBinding(ChromeBoundsProperty, new Binding(nameof(IDiagramItem.Bounds)) { Source = item });

            // Both chromes get the selection, so switching between them later needs no rebinding.
            _geometryChrome.SetSelectionBinding(item);
            _lineChrome.SetSelectionBinding(item);

            var notifiable = item as INotifyCollectionChanged;
            // Only collection-aware selections get the handler, and for them the chrome and bounds
            // are computed right away; others depend on the ChromeBounds binding firing.
            if (notifiable != null)
            {
                notifiable.CollectionChanged += OnItemCollectionChanged;
                InvalidateSelf(item);
            }

            InvalidateVisual();
        }

        public void ClearSelectionBinding()
        {
            _item = null;

            _geometryChrome.ClearSelectionBinding();
            _lineChrome.ClearSelectionBinding();

            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, ChromeBoundsProperty);

            InvalidateVisual();
        }

        private BindingBase Get_ItemVisibilityBinding(ICompositeDiagramItem c)
        {
            Binding bind1 = new Binding(nameof(ICompositeDiagramItem.Count)) { Source = c, Converter = new GreatherThanConverter(), ConverterParameter = 0 };

            return new MultiBinding()
            {
                Converter = new BooleanToVisibilityMultiValueConverter(),
                Mode = BindingMode.OneWay,
                Bindings =
                {
                    bind1,
                }
            };
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // Nothing is arranged when the selection is empty or the computed bounds are still
            // Rect.Empty.
            if (_chrome != null && _item != null && _item.Any())
            {
                if (!ActualChromeBounds.IsEmpty)
                    (_chrome as FrameworkElement).Arrange(ActualChromeBounds);
            }

            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        /// <summary>
        /// ActualChromeBounds already includes the zoom factor, so it must be recomputed whenever
        /// the zoom changes.
        /// </summary>
        protected override void OnDiagramZoomChanged(double oldZoom, double newZoom)
        {
            UpdateBoundsProperty();
        }

        /// <summary>
        /// The chrome is chosen first because UpdateBoundsProperty reads _isLineSelected to decide
        /// which bounds to use.
        /// </summary>
        private static void ChromeBoundsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as ManipulationAdorner).SetChrome((o as ManipulationAdorner)._item);
            (o as ManipulationAdorner).UpdateBoundsProperty();
        }

        private void UpdateBoundsProperty()
        {
            var target = ChromeBounds.Round();

            if (_item != null && _item.Any())
            {
                // For one item or a line, the item's Position and Size replace the bound
                // rectangle.
                if (_isLineSelected || _item.Count == 1)
                {
                    var i = _item.First();
                    target = new RectangleF(i.Position, i.Size);
                }
            }

            // Example: two items with bounds (10,20,5,40) at zoom 2 give (20,40,16,80); the width
            // of 10 is raised to the 16 minimum.
            var zoom = (float)DiagramZoom;
            target = new RectangleF(target.X * zoom, target.Y * zoom,
                Math.Max(target.Width * zoom, 16f),
                Math.Max(target.Height *zoom, 16f));

            SetValue(ActualChromeBoundsKey, target.ToNativeSave());
        }

        private void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            InvalidateSelf(sender as ICompositeDiagramItem);
        }

        /// <summary>
        /// True only for exactly one item that is a geometry item whose Data is a LineGeometry.
        /// </summary>
        private bool CheckIfSelectionIsLine(ICompositeDiagramItem c)
        {
            return c != null && c.Count == 1 && c.OfType<IGeometryDiagramItem>().Count() == 1
                   && c.OfType<IGeometryDiagramItem>().First().Data is TalbeRia.Core.Media.LineGeometry;
        }

        private void InvalidateSelf(ICompositeDiagramItem c)
        {
            SetChrome(c);
            UpdateBoundsProperty();
        }

        /// <summary>
        /// A null or empty selection clears the chrome and the line flag, which hides both chromes'
        /// handles and stops ArrangeOverride from placing anything.
        /// </summary>
        private void SetChrome(ICompositeDiagramItem c)
        {
            if (c == null || c.Count == 0)
            {
                Chrome = null;
                _isLineSelected = false;
                return;
            }

            _isLineSelected = CheckIfSelectionIsLine(c);

            Chrome = _isLineSelected ? _lineChrome : _geometryChrome;
        }

        #endregion
    }
}
