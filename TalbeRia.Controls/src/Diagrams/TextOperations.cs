/*
 * Provides an attached LineSpacing property, a multiple of the font size, that sets the element's
 * TextBlock LineHeight, LineStackingStrategy and top Margin from its font family and size; NaN
 * clears the strategy and height. CalculateLineSpacing reads the spacing back from LineHeight.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.Controls.Diagrams {
	public static class TextOperations {
		public static readonly DependencyProperty LineSpacingProperty =
			DependencyProperty.RegisterAttached(
				"LineSpacing",
				typeof(Double),
				typeof(TextOperations),
				new PropertyMetadata(Double.NaN, OnLineSpacingPropertyChanged));
		public static Double GetLineSpacing(DependencyObject obj) {
			return (Double)obj.GetValue(LineSpacingProperty);
		}

		public static void SetLineSpacing(DependencyObject obj, Double value) {
			obj.SetValue(LineSpacingProperty, value);
		}

		static void OnLineSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			Double lineSpacing = Convert.ToDouble(e.NewValue);
			ApplyLineSpacing(d, lineSpacing);
		}

		static void ApplyLineSpacing(DependencyObject target, Double lineSpacing) {
			if(Double.IsNaN(lineSpacing)) {
				target.ClearValue(TextBlock.LineStackingStrategyProperty);
				target.ClearValue(TextBlock.LineHeightProperty);
				return;
			}

			var fontFamily = TextBlock.GetFontFamily(target);
			Double fontSize = TextBlock.GetFontSize(target);
			// Spacing below the family's natural line spacing switches to block line height, so
			// lines can sit tighter than the font's metrics allow.
			if(lineSpacing < fontFamily.LineSpacing) {
				TextBlock.SetLineStackingStrategy(target, LineStackingStrategy.BlockLineHeight);
			}
			else {
				TextBlock.SetLineStackingStrategy(target, LineStackingStrategy.MaxHeight);
			}

			// Spacing 1.2 at font size 10 gives LineHeight 12; the floor of 1.0 keeps zero or
			// negative spacing from giving a non-positive height.
			Double lineHeight = lineSpacing * fontSize;
			lineHeight = Math.Max(lineHeight, 1.0);

			TextBlock.SetLineHeight(target, lineHeight);

			// For spacing 0.8, size 10 and family baseline 0.9, the lost height is 2, so the top
			// margin becomes 2 × 0.9 = 1.8.
			if(lineSpacing < 1.0 && target is FrameworkElement) {
				Double shift = (1.0 - lineSpacing) * fontSize;
				Double baseline = fontFamily.Baseline * fontSize;
				Double vshift = shift * (baseline / fontSize);

				(target as FrameworkElement).Margin = new Thickness(0.0, vshift, 0.0, 0.0);
			}
			else {
				// The margin is the gap to natural spacing, clamped to 0..1.5, so any spacing at
				// or above natural gives zero.
				Double shift = (fontFamily.LineSpacing - lineSpacing) * fontSize;
				shift = Math.Min(Math.Max(shift, 0), 1.5);
				var element = target as FrameworkElement;
				if(element != null) {
					element.Margin = new Thickness(0.0, shift, 0.0, 0.0);
				}
			}
		}

		public static Double CalculateLineSpacing(DependencyObject target) {
			Double fontSize = TextBlock.GetFontSize(target);

			Double lineHeight = TextBlock.GetLineHeight(target);
			// An unset LineHeight reports the family's natural spacing; otherwise, for example, 12
			// / 10 returns 1.2.
			if(Double.IsNaN(lineHeight)) {
				return TextBlock.GetFontFamily(target)?.LineSpacing ?? Double.NaN;
			}

			return lineHeight / fontSize;
		}
	}
}
