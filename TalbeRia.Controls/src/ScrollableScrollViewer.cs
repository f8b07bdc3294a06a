/*
 * Scroll viewer whose mouse-wheel scrolling can be switched off with IsMouseWheelScrollEnabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalbeRia.Controls
{
    public class ScrollableScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty IsMouseWheelScrollEnabledProperty =
            DependencyProperty.Register(
                nameof(IsMouseWheelScrollEnabled),
                typeof(bool),
                typeof(ScrollableScrollViewer), new PropertyMetadata(true));

        public bool IsMouseWheelScrollEnabled
        {
            get => (bool)GetValue(IsMouseWheelScrollEnabledProperty);
            set => SetValue(IsMouseWheelScrollEnabledProperty, value);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsMouseWheelScrollEnabled)
            {
                base.OnMouseWheel(e);
            }

            // Clears the handled flag the base scroll may set, so the wheel event keeps bubbling
            // to ancestors whether or not this viewer scrolled.
            e.Handled = false;
        }
    }
}
