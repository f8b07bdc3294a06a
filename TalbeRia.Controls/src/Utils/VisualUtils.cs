/*
 * Helpers for WPF elements: finding ancestors, reading dependency property values, deferring work
 * until an element is ready, measuring text, checking installed fonts and attaching adorners. The
 * three text measurers share one private builder that fixes culture and flow direction, so font,
 * size and line spacing decide the result. Adorner helpers return false when the element has no
 * adorner layer above it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace TalbeRia.Controls.Utils
{
    public static class VisualUtils
    {
        public static T GetParentOfType<T>(this DependencyObject relativeTo) where T : DependencyObject
        {
            DependencyObject dependencyObject = relativeTo;
            do
            {
                // The search starts at the parent, so relativeTo itself is never returned even if
                // it is a T, and reaching the root yields null.
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
            while (!(dependencyObject is T) && dependencyObject != null);
            return (T)dependencyObject;
        }

        public static T SafeDependencyPropertyCast<T>(this object value, T defaultValue = default)
        {
            // Only UnsetValue maps to the default; any other value is cast directly, so a
            // mismatched type throws.
            if (DependencyProperty.UnsetValue == value) return defaultValue;
            return (T)value;
        }

        public static double ToUniformThickness(this Thickness t)
        {
            // The mean of the four sides: Thickness(1, 2, 3, 2) gives 2.
            return (t.Left + t.Top + t.Right + t.Bottom) / 4.0;
        }

        /// <summary>
        /// IsLoaded is the readiness test, so an element that has already loaded runs the action at
        /// once.
        /// </summary>
        public static void ExecuteWhenLoaded(this FrameworkElement target, Action action) => target.ExecuteWhenEvent<FrameworkElement>(FrameworkElement.LoadedEvent, (Func<FrameworkElement, bool>)(t => t.IsLoaded), action);

        public static void ExecuteWhenEvent<T>(
          this T target,
          RoutedEvent routedEvent,
          Func<T, bool> canExecute,
          Action action)
          where T : FrameworkElement
        {
            if (canExecute(target))
            {
                action();
            }
            else
            {
                RoutedEventHandler handler = null;
                handler = (object s, RoutedEventArgs e) =>
                {
                    // The handler removes itself before running the action, so each call runs the
                    // action at most once even if the event fires again.
                    target.RemoveHandler(routedEvent, handler);
                    action();
                };
                target.AddHandler(routedEvent, handler);
            }
        }

        private static FormattedText CreateFormattedText(string text, FontFamily fontFamily, double fontSize, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
        {
            // The brush has no effect on the measured size.
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(fontFamily, fontStyle, fontWeight, fontStretch), fontSize, Brushes.Black);
        }

        public static bool IsFontInstalled(string fontName, float fontSize = 10f)
        {
            // GDI+ substitutes a fallback family when the name is unknown, so a differing Name
            // means the font is missing; the comparison is case-sensitive.
            using (System.Drawing.Font font = new System.Drawing.Font(fontName, fontSize, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel))
                return font.Name == fontName;
        }

        public static Size MeasureString(string text, FontFamily fontFamily, double fontSize)
        {
            FormattedText formattedText = CreateFormattedText(text, fontFamily, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            return new Size()
            {
                Width = formattedText.Width,
                Height = formattedText.Height
            };
        }

        public static Size MeasureString(
          string text,
          FontFamily fontFamily,
          double fontSize,
          double lineSpacing)
        {
            FormattedText formattedText = CreateFormattedText(text, fontFamily, fontSize, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            // LineHeight overrides the font's natural spacing: size 12 with spacing 1.5 gives
            // 18-unit lines, which changes Height for multi-line text.
            formattedText.LineHeight = fontSize * lineSpacing;
            return new Size()
            {
                Width = formattedText.Width,
                Height = formattedText.Height
            };
        }

        public static Size MeasureString(
          string text,
          FontFamily fontFamily,
          double fontSize,
          FontStyle fontStyle,
          FontWeight fontWeight,
          FontStretch fontStretch)
        {
            FormattedText formattedText = CreateFormattedText(text, fontFamily, fontSize, fontStyle, fontWeight, fontStretch);
            return new Size()
            {
                Width = formattedText.Width,
                Height = formattedText.Height
            };
        }

        public static bool RegisterAdorner(this FrameworkElement target, Adorner adorner)
        {
            // GetAdornerLayer returns null when no ancestor supplies an adorner layer.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(target);
            if (adornerLayer == null)
                return false;
            adornerLayer.Add(adorner);
            return true;
        }

        public static bool UnregisterAdorner(this FrameworkElement target, Adorner adorner)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(target);
            if (adornerLayer == null)
                return false;
            adornerLayer.Remove(adorner);
            return true;
        }

        public static bool RegisterAdorner(
          this FrameworkElement target,
          Adorner adorner,
          System.Windows.Data.BindingBase visibilityBindingExpression)
        {
            // The visibility binding is applied only after the adorner has been added; without a
            // layer, the adorner stays unbound and false comes back.
            if (!target.RegisterAdorner(adorner))
                return false;
            adorner.SetBinding(UIElement.VisibilityProperty, visibilityBindingExpression);
            return true;
        }
    }
}
