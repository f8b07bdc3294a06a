/*
 * Hosts diagram layers in an items control whose drawing area has a fixed logical size and a zoom
 * factor. SurfaceWidth and SurfaceHeight are copied into the element's Width and Height. Zoom
 * drives a ScaleTransform set as the LayoutTransform. The read-only VirtualizedWidth and
 * VirtualizedHeight hold the logical size multiplied by the zoom. A right click raises
 * ApplicationCommands.ContextMenu through an input binding whose command target follows the
 * Diagram property.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class DiagramSurface : LogicalItemsControl
    {
        /// <summary>
        /// Kept as a field so OnDiagramChanged can retarget the same binding the constructor
        /// registered, instead of adding another one.
        /// </summary>
        private readonly InputBinding _showContextMenuCommandBinding;

        /// <summary>
        /// The NaN default leaves the size automatic until one is given, and it keeps
        /// VirtualizedWidth at NaN, because NaN times any zoom is NaN.
        /// </summary>
        public static readonly DependencyProperty SurfaceWidthProperty = DependencyProperty.Register(
            nameof(SurfaceWidth),
            typeof(double),
            typeof(DiagramSurface),
            new PropertyMetadata(double.NaN, OnSurfaceWidthChanged));

        public static readonly DependencyProperty SurfaceHeightProperty = DependencyProperty.Register(
            nameof(SurfaceHeight),
            typeof(double),
            typeof(DiagramSurface),
            new PropertyMetadata(double.NaN, OnSurfaceHeightChanged));

        /// <summary>
        /// Defaults to 1, an unscaled surface; OnZoomChanged treats negative values as 0 when it
        /// builds the transform.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom),
            typeof(double),
            typeof(DiagramSurface),
            new PropertyMetadata(1d, OnZoomChanged));

        /// <summary>
        /// Written only through these private keys from the change handlers below, so outside code
        /// can read the zoomed size but not set it.
        /// </summary>
        private static readonly DependencyPropertyKey VirtualizedWidthPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(VirtualizedWidth), typeof(double), typeof(DiagramSurface), new PropertyMetadata(double.NaN));

        private static readonly DependencyPropertyKey VirtualizedHeightPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(VirtualizedHeight), typeof(double), typeof(DiagramSurface), new PropertyMetadata(double.NaN));

        /// <summary>
        /// When this changes, the right-click context menu command is aimed at the new diagram.
        /// </summary>
        private static readonly DependencyPropertyKey DiagramPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Diagram), typeof(Diagram), typeof(DiagramSurface), new PropertyMetadata(OnDiagramChanged));

        public static readonly DependencyProperty VirtualizedWidthProperty = VirtualizedWidthPropertyKey.DependencyProperty;

        public static readonly DependencyProperty VirtualizedHeightProperty = VirtualizedHeightPropertyKey.DependencyProperty;

        public static readonly DependencyProperty DiagramProperty = DiagramPropertyKey.DependencyProperty;

        static DiagramSurface()
        {
            // Makes the control use the theme style keyed by DiagramSurface instead of the base
            // class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramSurface), new FrameworkPropertyMetadata(typeof(DiagramSurface)));
        }

        public DiagramSurface()
        {
            // A right mouse click on the surface raises ApplicationCommands.ContextMenu;
            // OnDiagramChanged fills in the command target later.
            _showContextMenuCommandBinding = new InputBinding(ApplicationCommands.ContextMenu, new MouseGesture(MouseAction.RightClick));
            InputBindings.Add(_showContextMenuCommandBinding);
        }

        /// <summary>
        /// Longitud absoluta de la superficie de dibujo.
        /// </summary>
        public double SurfaceWidth
        {
            get { return (double)GetValue(SurfaceWidthProperty); }
            set { SetValue(SurfaceWidthProperty, value); }
        }

        /// <summary>
        /// Profundidad absoluta de la superficie de dibujo.
        /// </summary>
        public double SurfaceHeight
        {
            get { return (double)GetValue(SurfaceHeightProperty); }
            set { SetValue(SurfaceHeightProperty, value); }
        }

        /// <summary>
        /// Zoom de la superficie de dibujo.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Longitud actual de la superficie de dibujo.
        /// </summary>
        public double VirtualizedWidth
        {
            get { return (double)GetValue(VirtualizedWidthProperty); }
        }

        /// <summary>
        /// Profundidad actual de la superficie de dibujo.
        /// </summary>
        public double VirtualizedHeight
        {
            get { return (double)GetValue(VirtualizedHeightProperty); }
        }

        /// <summary>
        /// Obtiene el diagrama cargado en esta superficie de dibujo.
        /// </summary>
        public Diagram Diagram
        {
            get { return (Diagram)GetValue(DiagramProperty); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Layer presenters serve as their own containers, so they go into the panel without
            // being wrapped; every other item is left to the base rule.
            if (item is DiagramLayerPresenter)
                return true;

            return base.IsItemItsOwnContainerOverride(item);
        }

        private static void OnSurfaceWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as DiagramSurface;
            var value = (double)e.NewValue;
            @this.Width = value;
            // Uses the stored Zoom value, so SurfaceWidth 800 at Zoom 1.5 gives a VirtualizedWidth
            // of 1200.
            @this.SetValue(VirtualizedWidthPropertyKey, value * @this.Zoom);
        }

        private static void OnSurfaceHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as DiagramSurface;
            var value = (double)e.NewValue;
            @this.Height = value;
            @this.SetValue(VirtualizedHeightPropertyKey, value * @this.Zoom);
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as DiagramSurface;
            // A negative zoom is clamped to 0, which shrinks the surface to nothing; a zoom of 2
            // doubles both axes.
            var value = Math.Max((double)e.NewValue, 0d);
            // An existing ScaleTransform is reused, and any other kind of layout transform is
            // replaced. Unlike a render transform, a layout transform changes the size the surface
            // asks for, so a scrolling parent sees the zoomed extent.
            var transform = @this.LayoutTransform as ScaleTransform;

            if (transform == null)
            {
                transform = new ScaleTransform();
                @this.LayoutTransform = transform;
            }

            transform.ScaleX = transform.ScaleY = value;

            // Recomputed from Width and Height, which the size handlers set from SurfaceWidth and
            // SurfaceHeight. For example, Width 800 at zoom 0.5 gives 400.
            @this.SetValue(VirtualizedWidthPropertyKey, @this.Width * value);
            @this.SetValue(VirtualizedHeightPropertyKey, @this.Height * value);
        }

        private static void OnDiagramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DiagramSurface)._showContextMenuCommandBinding.CommandTarget = e.NewValue as Diagram;
        }
    }
}
