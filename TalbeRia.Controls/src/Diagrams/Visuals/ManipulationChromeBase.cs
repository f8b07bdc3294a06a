/*
 * Base for the chrome drawn around a selection: it relays drag events from its handle thumbs and
 * rotates itself to match the selected item. Derived classes fill RotationHandle and ResizeHandles
 * and call AttachHandleEvents on each thumb. Every DragStarted, DragDelta and DragCompleted is
 * then raised again through the HandleDrag events. SetSelectionBinding ties RotationAngle to the
 * selection's Count and RotationAngle, so the chrome turns only when exactly one item is selected.
 * ClearSelectionBinding removes that link.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public abstract class ManipulationChromeBase : Control, IManipulationChrome
    {
        /// <summary>
        /// OnRotationAngleChanged applies changes as a render transform; the default of 0 means no
        /// rotation.
        /// </summary>
        public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register(
            nameof(RotationAngle),
            typeof(double),
            typeof(ManipulationChromeBase),
            new PropertyMetadata(0d, OnRotationAngleChanged));

        /// <summary>
        /// Raised with the originating thumb as sender, so a listener can tell which handle is
        /// being dragged.
        /// </summary>
        public event DragStartedEventHandler HandleDragStarted;
        public event DragDeltaEventHandler HandleDragDelta;
        public event DragCompletedEventHandler HandleDragCompleted;

        /// <summary>
        /// Obtiene o establece el valor de la propiedad Angle de la transformación de rotación de este control.
        /// </summary>
        public double RotationAngle
        {
            get { return (double)GetValue(RotationAngleProperty); }
            set { SetValue(RotationAngleProperty, value); }
        }

        /// <summary>
        /// Thumb de rotación.
        /// </summary>
        public Thumb RotationHandle { get; protected set; }

        /// <summary>
        /// Colección de thumbs de redimensión. El primero parte de la esquina superior izquierda en sentido de las agujas del reloj.
        /// </summary>
        public Thumb[] ResizeHandles { get; protected set; }

        /// <summary>
        /// Calling this twice on the same thumb relays each drag twice, since the handlers are
        /// added each time.
        /// </summary>
        protected void AttachHandleEvents(Thumb thumb)
        {
            thumb.DragStarted += OnHandleDragStarted;
            thumb.DragDelta += OnHandleDragDelta;
            thumb.DragCompleted += OnHandleDragCompleted;
        }

        private void OnHandleDragStarted(object sender, DragStartedEventArgs e)
        {
            HandleDragStarted?.Invoke(sender, e);
        }

        private void OnHandleDragDelta(object sender, DragDeltaEventArgs e)
        {
            HandleDragDelta?.Invoke(sender, e);
        }

        private void OnHandleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            HandleDragCompleted?.Invoke(sender, e);
        }

        private static void OnRotationAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var @this = d as ManipulationChromeBase;
            // A render transform rotates only the drawing and leaves layout alone, and the origin
            // at (0.5, 0.5) turns the chrome about its centre. An existing RotateTransform is
            // reused, and any other render transform is replaced.
            var transform = @this.RenderTransform as System.Windows.Media.RotateTransform;

            if (transform == null)
            {
                transform = new System.Windows.Media.RotateTransform();
                @this.RenderTransform = transform;
                @this.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            transform.Angle = @this.RotationAngle;
        }

        public virtual void SetSelectionBinding(ICompositeDiagramItem item)
        {
            // The binding is one-way: the chrome follows the item but never writes an angle back,
            // so the converter's ConvertBack is not used.
            SetBinding(RotationAngleProperty, BindToSelection(item));
        }

        public virtual void ClearSelectionBinding()
        {
            // Removing the binding lets RotationAngle fall back to its non-local value, normally
            // the default of 0.
            BindingOperations.ClearBinding(this, RotationAngleProperty);
        }

        private BindingBase BindToSelection(ICompositeDiagramItem c)
        {
            var selectionCountBinding = new Binding(nameof(ICompositeDiagramItem.Count))
            {
                Source = c
            };

            var rotationAngleBinding = new Binding(nameof(RotationAngle))
            {
                Source = c
            };

            return new MultiBinding
            {
                Converter = new SelectionCountTovisibilityConverter(),
                Mode = BindingMode.OneWay,
                Bindings =
                {
                    selectionCountBinding,
                    rotationAngleBinding
                }
            };
        }

        /// <summary>
        /// Despite its name it returns an angle, not a visibility: the item's angle when the count
        /// is 1, otherwise 0. For example, count 1 with angle 45 gives 45, and count 3 with angle
        /// 45 gives 0.
        /// </summary>
        private class SelectionCountTovisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null || values.Length != 2)
                    return 0d;

                var countValue = values[0];
                var angleValue = values[1];

                // UnsetValue shows up while either source path cannot be resolved, and the chrome
                // then stays unrotated.
                if (countValue == DependencyProperty.UnsetValue || angleValue == DependencyProperty.UnsetValue)
                    return 0d;

                var total = System.Convert.ToInt32(countValue);
                var angle = System.Convert.ToDouble(angleValue);

                if (total == 1)
                    return angle;

                return 0d;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
