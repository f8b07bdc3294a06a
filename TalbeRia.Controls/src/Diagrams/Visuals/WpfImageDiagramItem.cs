/*
 * Gives an image diagram item a WPF visual: a single Image that the overridden change hooks keep
 * in step with the item's bitmap, size, position, rotation, z-order, visibility and flips.
 * Position is written as Canvas.Left and Canvas.Top, so it takes effect only while the Image sits
 * in a Canvas. All instances share one context menu, built when the type is first used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using Splat;
using Telerik.Windows.Controls;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class WpfImageDiagramItem : ImageDiagramItem, IVisualizableDiagramItem
    {
        /// <summary>
        /// Built once per type, so the localized headers are read at that moment, and
        /// GetContextMenu hands every item the same array instance.
        /// </summary>
        private static MenuInformation[] _contextMenu;

        private Image _image;

        static WpfImageDiagramItem()
        {
            _contextMenu = new[]
            {
                new MenuInformation(LocalizationManager.GetString("lblsel_editorCutHeader"), ApplicationCommands.Cut),
                new MenuInformation(LocalizationManager.GetString("lblsel_editorCopyHeader"), ApplicationCommands.Copy),
                null,
                new MenuInformation(LocalizationManager.GetString("lblsel_editorDeleteHeader"), ApplicationCommands.Delete)
            };
        }

        /// <summary>
        /// The Image has to exist before the hooks run, since they write to _image or Visual
        /// without a null check.
        /// </summary>
        public WpfImageDiagramItem()
        {
            InitializeVisual();
        }

        /// <summary>
        /// Retorna el elemento gráfico que representa este elemento del diagrama.
        /// </summary>
        public UIElement Visual
        {
            get { return _image; }
        }

        public virtual void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator)
        { }

        public MenuInformation[] GetContextMenu()
        {
            return _contextMenu;
        }

        protected override void OnSourceChanged(IBitmap oldBitmap, IBitmap newBitmap)
        {
            // A null bitmap clears the image source.
            _image.Source = newBitmap != null ? newBitmap.ToNative() : null;
        }

        protected override void OnSizeChanged(System.Drawing.SizeF old, System.Drawing.SizeF newSize)
        {
            // Because InitializeVisual sets Stretch.Fill, the bitmap is stretched to exactly this
            // size, ignoring its own aspect ratio.
            _image.Width = newSize.Width;
            _image.Height = newSize.Height;
        }

        protected override void OnPositionChanged(System.Drawing.PointF oldPosition, System.Drawing.PointF newPosition)
        {
            Canvas.SetLeft(_image, newPosition.X);
            Canvas.SetTop(_image, newPosition.Y);
        }

        protected override void OnRotationAngleChanged(float old, float value)
        {
            // Rotates about the image centre. An existing RotateTransform is reused, so later
            // changes only update its Angle.
            var transform = Visual.RenderTransform as System.Windows.Media.RotateTransform;

            if (transform == null)
            {
                transform = new System.Windows.Media.RotateTransform();
                Visual.RenderTransform = transform;
                Visual.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            transform.Angle = value;
        }

        protected override void OnZIndexChanged(int oldZIndex, int newZIndex)
        {
            Panel.SetZIndex(Visual, newZIndex);
        }

        protected override void OnIsVisibleChanged(bool old, bool value)
        {
            // Collapsed rather than Hidden, so a hidden image also stops taking part in layout.
            _image.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Inicializa el componente gráfico de la imagen.
        /// </summary>
        private void InitializeVisual()
        {
            _image = new Image
            {
                Stretch = Stretch.Fill,
                SnapsToDevicePixels = true
            };

            // High-quality scaling smooths the bitmap when it is drawn at a size different from
            // its own pixel size.
            RenderOptions.SetBitmapScalingMode(_image, BitmapScalingMode.HighQuality);
        }

        protected override void OnFlipXChanged(bool oldValue, bool newValue)
        {
            base.OnFlipX(newValue, Visual);
        }

        protected override void OnFlipYChanged(bool oldValue, bool newValue)
        {
            base.OnFlipY(newValue, Visual);
        }
    }
}
