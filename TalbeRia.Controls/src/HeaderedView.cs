/*
 * A headered content control with its own default style and an attached CanGoBack flag that any
 * element can carry.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.Controls
{
    public class HeaderedView : HeaderedContentControl
    {
        /// <summary>
        /// Attached, so any element may set it; it reads true wherever it has not been set.
        /// </summary>
        public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.RegisterAttached("CanGoBack", typeof(bool), typeof(HeaderedView), new PropertyMetadata(true));

        /// <summary>
        /// Makes the control look up a style keyed by its own type instead of the base control's.
        /// </summary>
        static HeaderedView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedView), new FrameworkPropertyMetadata(typeof(HeaderedView)));
        }

        public static bool GetCanGoBack(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanGoBackProperty);
        }

        public static void SetCanGoBack(DependencyObject obj, bool value)
        {
            obj.SetValue(CanGoBackProperty, value);
        }
    }
}
