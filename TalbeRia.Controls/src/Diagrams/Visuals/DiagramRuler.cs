/*
 * Draws a ruler strip along one edge of a diagram, with tick marks and numeric labels that follow
 * the diagram's zoom and scroll offset. OnRender fills the background and centers a content band
 * the size of the diagram's extent inside the control. It then draws three tiers of ticks, and
 * labels for the major tier. The tick and label passes share lazy position generators, so each
 * pass recomputes the positions. Pens and the typeface are cached in fields and rebuilt in
 * OnPropertyChanged when the brushes or font change, and every registered property uses
 * AffectsRender, so any change triggers a redraw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalbeRia.Controls.Utils;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	public class DiagramRuler : Control
	{
		public static readonly DependencyProperty ExtentWidthProperty =
			DependencyProperty.Register(nameof(ExtentWidth), typeof(double), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty ExtentHeightProperty =
			DependencyProperty.Register(nameof(ExtentHeight), typeof(double), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Zoom multiplies every tick step, so at 2.0 the inch ticks land 192 units apart.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty =
			DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(Orientation.Horizontal,
					FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Offset shifts all ticks toward the start in control units and is not scaled by Zoom.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty =
			DependencyProperty.Register(nameof(Offset), typeof(double), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Selects the set of fixed steps that the tick-step methods return, and how vertical
		/// labels are aligned.
		/// </summary>
		public static readonly DependencyProperty DisplayUnitProperty =
			DependencyProperty.Register(nameof(DisplayUnit), typeof(Unit), typeof(DiagramRuler),
				new FrameworkPropertyMetadata(Unit.Inches, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Frozen 1-unit pen for ticks; it starts black and is replaced with a Foreground pen
		/// whenever Foreground changes.
		/// </summary>
		private Pen m_tickPen;
		/// <summary>
		/// Stays null until BorderBrush or BorderThickness changes, and with a null pen
		/// DrawRectangle fills without an outline.
		/// </summary>
		private Pen m_borderPen;
		private Typeface m_typeface;
		private CultureInfo m_culture;
		/// <summary>
		/// Width of the label "99", measured once in the constructor and used to center vertical
		/// labels in a fixed column.
		/// </summary>
		private double m_labelWidth;

		public DiagramRuler()
		{
			m_tickPen = new Pen(Brushes.Black, 1.0);
			m_tickPen.Freeze();
			m_typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
			// Labels are formatted with the UI culture of the thread that constructed the control.
			m_culture = Thread.CurrentThread.CurrentUICulture;
			// m_typeface must already be set here because CreateLabelText uses it.
			m_labelWidth = CreateLabelText(99).Width;
		}

		public double ExtentWidth
		{
			get => (double)GetValue(ExtentWidthProperty);
			set => SetValue(ExtentWidthProperty, value);
		}

		public double ExtentHeight
		{
			get => (double)GetValue(ExtentHeightProperty);
			set => SetValue(ExtentHeightProperty, value);
		}

		public double Zoom
		{
			get => (double)GetValue(ZoomProperty);
			set => SetValue(ZoomProperty, value);
		}

		public Orientation Orientation
		{
			get => (Orientation)GetValue(OrientationProperty);
			set => SetValue(OrientationProperty, value);
		}

		public double Offset
		{
			get => (double)GetValue(OffsetProperty);
			set => SetValue(OffsetProperty, value);
		}

		public Unit DisplayUnit
		{
			get => (Unit)GetValue(DisplayUnitProperty);
			set => SetValue(DisplayUnitProperty, value);
		}

		/// <summary>
		/// Centers the extent band along the ruler axis and clamps it to the control. For example,
		/// ActualWidth 500 with ExtentWidth 300 gives a band from 100 to 400, while an extent of
		/// 800 gives the full 0 to 500. On the cross axis the band always spans the whole control.
		/// </summary>
		private Rect GetContentRect()
		{
			if (Orientation == Orientation.Horizontal)
			{
				return new Rect(
					Math.Max(ActualWidth - ExtentWidth, 0) / 2,
					0,
					Math.Min(ExtentWidth, ActualWidth),
					ActualHeight
				);
			}
			else
			{
				double highlightRectangleYAxis = Math.Max(ActualHeight - ExtentHeight, 0) / 2;
				return new Rect(
					0,
					highlightRectangleYAxis,
					ActualWidth,
					Math.Min(ExtentHeight, ActualHeight)
				);
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			// Guidelines half a unit outside the bounds snap the border edges to device pixels, so
			// 1-unit strokes stay sharp.
			var bounds = new Rect(RenderSize);
			var guidelines = new GuidelineSet();
			guidelines.GuidelinesX.Add(bounds.Left - 0.5);
			guidelines.GuidelinesX.Add(bounds.Right + 0.5);
			guidelines.GuidelinesY.Add(bounds.Top - 0.5);
			guidelines.GuidelinesY.Add(bounds.Bottom + 0.5);
			drawingContext.PushGuidelineSet(guidelines);
			drawingContext.DrawRectangle(Background, m_borderPen, bounds);
			drawingContext.Pop();
			var contentRect = GetContentRect();
			// In horizontal mode, the default NaN ExtentWidth gives a NaN width, which fails this
			// test, so only the background and border are drawn.
			if (contentRect.Width > 0)
			{
				if (Orientation == Orientation.Horizontal)
				{
					var horizontalGuidelines = new GuidelineSet();
					horizontalGuidelines.GuidelinesX.Add(contentRect.Left - 0.5);
					horizontalGuidelines.GuidelinesX.Add(contentRect.Right + 0.5);
					drawingContext.PushGuidelineSet(horizontalGuidelines);
					// Tiers are drawn shortest first (4, 7, then 14 units), so where positions
					// coincide the longer stroke is drawn last, over the shorter ones.
					DrawHorizontalTicks(drawingContext, contentRect, GetMinorTickStep(), 4);
					DrawHorizontalTicks(drawingContext, contentRect, GetMiddleTickStep(), 7);
					DrawHorizontalTicks(drawingContext, contentRect, GetMajorTickStep(), 14);
					// Labels use the major step, so each label is the major tick's index, the
					// count of whole major units from the origin.
					DrawHorizontalLabels(drawingContext, contentRect, GetMajorTickStep());
				}
				else
				{
					var verticalGuidelines = new GuidelineSet();
					verticalGuidelines.GuidelinesY.Add(contentRect.Top - 0.5);
					verticalGuidelines.GuidelinesY.Add(contentRect.Bottom + 0.5);
					drawingContext.PushGuidelineSet(verticalGuidelines);
					DrawVerticalTicks(drawingContext, contentRect, GetMinorTickStep(), 4);
					DrawVerticalTicks(drawingContext, contentRect, GetMiddleTickStep(), 7);
					DrawVerticalTicks(drawingContext, contentRect, GetMajorTickStep(), 14);
					DrawVerticalLabels(drawingContext, contentRect, GetMajorTickStep());
				}
				// Pops whichever guideline set the branch above pushed.
				drawingContext.Pop();
			}
		}

		/// <summary>
		/// Freezing each new pen makes it immutable, so WPF can render it without tracking changes.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == ForegroundProperty)
			{
				m_tickPen = new Pen(Foreground, 1.0);
				m_tickPen.Freeze();
			}
			else if (e.Property == BorderBrushProperty || e.Property == BorderThicknessProperty)
			{
				m_borderPen = new Pen(BorderBrush, BorderThickness.ToUniformThickness());
				m_borderPen.Freeze();
			}
			else if (e.Property == FontFamilyProperty || e.Property == FontStyleProperty ||
				e.Property == FontWeightProperty || e.Property == FontStretchProperty)
			{
				m_typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
			}
		}

		/// <summary>
		/// For Inches the major step is 96 units, one inch at WPF's 96 device-independent units per
		/// inch, and the middle and minor steps are a half and a quarter of it. The other unit uses
		/// a major step of about 37.8, with middle at a half and minor at a tenth.
		/// </summary>
		private double GetMajorTickStep()
		{
			if (DisplayUnit == Unit.Inches)
				return 96.0000000;
			else
				return 37.79527559055118;
		}

		private double GetMiddleTickStep()
		{
			if (DisplayUnit == Unit.Inches)
				return 48.0000000;
			else
				return 18.89763779527559;
		}

		private double GetMinorTickStep()
		{
			if (DisplayUnit == Unit.Inches)
				return 24.0000000;
			else
				return 3.7795275590551176;
		}

		/// <summary>
		/// Ticks rise from the bottom edge; a tick of height 7 on a 30-unit-tall ruler runs from y
		/// 23 to y 30.
		/// </summary>
		private void DrawHorizontalTicks(DrawingContext drawingContext, Rect contentRect, double tickStep, double tickHeight)
		{
			foreach (var t in GetHorizontalTicks(contentRect, tickStep))
			{
				drawingContext.DrawLine(m_tickPen,
					new Point(t.Item2, ActualHeight - tickHeight),
					new Point(t.Item2, ActualHeight)
				);
			}
		}

		private void DrawHorizontalLabels(DrawingContext drawingContext, Rect contentRect, double tickStep)
		{
			foreach (var t in GetHorizontalTicks(contentRect, tickStep))
			{
				var text = CreateLabelText(t.Item1);
				// Each label sits 3 units to the right of its tick, at the top of the ruler.
				drawingContext.DrawText(text, new Point(t.Item2 + 3, 0));
			}
		}

		/// <summary>
		/// Ticks extend left from the right edge by tickWidth.
		/// </summary>
		private void DrawVerticalTicks(DrawingContext drawingContext, Rect contentRect, double tickStep, double tickWidth)
		{
			foreach (var t in GetVerticalTicks(contentRect, tickStep))
			{
				drawingContext.DrawLine(m_tickPen,
					new Point(ActualWidth - tickWidth, t.Item2),
					new Point(ActualWidth, t.Item2)
				);
			}
		}

		private void DrawVerticalLabels(DrawingContext drawingContext, Rect contentRect, double tickStep)
		{
			foreach (var t in GetVerticalTicks(contentRect, tickStep))
			{
				var text = CreateLabelText(t.Item1);
				// Inch labels are right-aligned 3 units from the right edge. Other units are
				// centered in a column as wide as "99" that starts 3 units from the left, so a
				// one-digit label shifts right by half the width difference.
				var left = DisplayUnit == Unit.Inches ? (ActualWidth - text.Width - 3) : 3 + (m_labelWidth - text.Width) / 2;
				drawingContext.DrawText(text, new Point(left, t.Item2 + 3));
			}
		}

		/// <summary>
		/// Yields (index, position) pairs, where position = band start − Offset + step × index ×
		/// Zoom. Positions below the control edge 0, not below the band start, are skipped but
		/// still consume their index. The loop ends at the first position past the band's far edge.
		/// Example: Left 100, Offset 150, step 96 and Zoom 1 give −50 (skipped) for index 0 and 46
		/// for index 1.
		/// </summary>
		private IEnumerable<Tuple<int, double>> GetHorizontalTicks(Rect contentRect, double tickStep)
		{
			var offset = Offset;
			var zoom = Zoom;
			for (int index = 0; ; index++)
			{
				var num = contentRect.Left + -offset + tickStep * index * zoom;
				if (num < 0)
					continue;
				if (num > contentRect.Right)
					break;
				yield return Tuple.Create<int, double>(index, num);
			}
		}

		/// <summary>
		/// Uses the same formula along the vertical axis, with the band's Top and Bottom.
		/// </summary>
		private IEnumerable<Tuple<int, double>> GetVerticalTicks(Rect contentRect, double tickStep)
		{
			var offset = Offset;
			var zoom = Zoom;
			for (int index = 0; ; index++)
			{
				var num = contentRect.Top + -Offset + tickStep * index * zoom;
				if (num < 0)
					continue;
				if (num > contentRect.Bottom)
					break;
				yield return Tuple.Create<int, double>(index, num);
			}
		}

		/// <summary>
		/// Labels are 12-unit text in the Foreground brush, using the cached typeface and culture
		/// and the control's FlowDirection.
		/// </summary>
		private FormattedText CreateLabelText(int value)
		{
			var text = new FormattedText(value.ToString(), m_culture,
				FlowDirection, m_typeface, 12.0, Foreground);
			return text;
		}
	}
}
