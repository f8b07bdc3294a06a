/*
 * Shows a diagram item's text as a templated control and swaps in a scaled TextBox for in-place
 * editing. Text is two-way bound to the item's Text, and the editor is two-way bound to this
 * control's Text, so each keystroke reaches the item. OnApplyTemplate must run before
 * CalculateDesiredTextWidth can measure anything. The editor's own undo history is tied to the
 * graph's shared undo service through UndoStackSync.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Controls.Diagrams.Visuals.UndoStack;
using System.Windows.Automation;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	public class ScalableTextShape : AdornerEditableControl
	{
		static ScalableTextShape()
		{
			// Points the default style key at this type, so the style keyed to ScalableTextShape
			// supplies the template that OnApplyTemplate searches for its parts.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ScalableTextShape), new FrameworkPropertyMetadata(typeof(ScalableTextShape)));
		}

		public static readonly DependencyProperty StretchProperty
			= DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ScalableTextShape), new PropertyMetadata(Stretch.Fill));

		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register("Text", typeof(string), typeof(ScalableTextShape), new PropertyMetadata(new PropertyChangedCallback(OnTextPropertyChanged)));

		public static readonly DependencyProperty TextDecorationsProperty
			= DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(ScalableTextShape), new PropertyMetadata());

		public static readonly DependencyProperty TextAlignmentProperty
			= DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(ScalableTextShape), new PropertyMetadata(TextAlignment.Left));

		public static readonly DependencyProperty TextWidthProperty
			= DependencyProperty.Register("TextWidth", typeof(double), typeof(ScalableTextShape), new PropertyMetadata(double.NaN));

		public static readonly DependencyProperty TextDirectionProperty
			= DependencyProperty.Register("TextDirection", typeof(Orientation), typeof(ScalableTextShape), new PropertyMetadata(Orientation.Horizontal));

		/// <summary>
		/// Static callback required by the property metadata; it forwards to the instance's
		/// OnTextChanged, which does nothing here and is left for derived types to override.
		/// </summary>
		private static void OnTextPropertyChanged(DependencyObject c, DependencyPropertyChangedEventArgs d)
		{
			(c as ScalableTextShape)?.OnTextChanged(c, d);
		}

		private TextBlock _textBlock;
		private ItemsControl _items;

		public ScalableTextShape(IScalableTextDiagramItem diagramItem) : base(diagramItem)
		{
			// The item becomes the binding source, so the Text binding below reads and writes the
			// item's Text property.
			DataContext = diagramItem;

			SetBinding(TextProperty, new Binding("Text") { Mode = BindingMode.TwoWay });
		}

		public Stretch Stretch
		{
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public TextDecorationCollection TextDecorations
		{
			get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
			set { SetValue(TextDecorationsProperty, value); }
		}

		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}

		public double TextWidth
		{
			get { return (double)GetValue(TextWidthProperty); }
			set { SetValue(TextWidthProperty, value); }
		}

		public Orientation TextDirection
		{
			get { return (Orientation)GetValue(TextDirectionProperty); }
			set { SetValue(TextDirectionProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Both parts are looked up with as, so a template without them leaves the fields null
			// instead of throwing.
			_textBlock = GetTemplateChild("PART_Text") as TextBlock;
			_items = GetTemplateChild("PART_Items") as ItemsControl;
		}

		/// <summary>
		/// Returns the width the text block wants when given unlimited space, or NaN before the
		/// template has been applied. TextWidth is set to NaN for the measure and put back
		/// afterwards, so the caller's value survives the call.
		/// </summary>
		public double CalculateDesiredTextWidth()
		{
			if(_textBlock == null)
			{
				return double.NaN;
			}

			double retView = TextWidth;
			TextWidth = double.NaN;

			_textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

			double retVal = _textBlock.DesiredSize.Width;

			TextWidth = retView;

			return retVal;
		}

		internal virtual void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}
		protected override UIElement CreateEditor()
		{
			// Zero margin, padding and border keep the editor's text where the displayed text
			// sits, and AcceptsReturn allows multi-line text.
			TextBox editor = new TextBox()
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				BorderThickness = new Thickness(0),
				AcceptsReturn = true,
				TextWrapping = TextWrapping.Wrap
			};

			// PropertyChanged pushes every keystroke into Text at once, and from there through the
			// item binding, instead of waiting for the editor to lose focus.
			editor.SetBinding(TextBox.TextProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextProperty),
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});

			editor.SetBinding(TextBox.TextAlignmentProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextAlignmentProperty)
			});

			editor.SetBinding(TextBox.TextDecorationsProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextDecorationsProperty)
			});

			// Follows TextWidth, whose default of NaN leaves the editor free to size itself.
			editor.SetBinding(TextBox.WidthProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextWidthProperty)
			});

			// The font bindings copy this control's own font settings, so the editor shows the
			// text in the same family, weight and style.
			editor.SetBinding(TextBox.FontWeightProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextBox.FontWeightProperty)
			});

			editor.SetBinding(TextBox.FontStyleProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextBox.FontStyleProperty)
			});

			editor.SetBinding(TextBox.FontFamilyProperty, new Binding()
			{
				Source = this,
				Path = new PropertyPath(TextBox.FontFamilyProperty)
			});

			// Connects the editor's undo history to the graph's undo service, so typing turns into
			// commands in the shared history.
			new UndoStackSync(new TextBoxBaseUndoStackWrapper(editor), ((ILogicalItem)Item).Graph.UndoRedoService);

			// Fill in both directions stretches the editor to whatever box it is given, so it
			// scales with the shape like the displayed text.
			return new Viewbox()
			{
				StretchDirection = StretchDirection.Both,
				Stretch = Stretch.Fill,
				Child = editor
			};
		}

		protected override void ShowEditAdorner()
		{
			base.ShowEditAdorner();

			TextBox editor = (_activeEditor as Viewbox).Child as TextBox;
			// Both calls are queued at Input priority instead of run now, so they happen after the
			// current work finishes; focus is queued first so the selection applies to the focused
			// box.
			editor.Dispatcher.BeginInvoke(new Action(() => editor.Focus()), DispatcherPriority.Input);
			editor.Dispatcher.BeginInvoke(new Action(() => editor.SelectAll()), DispatcherPriority.Input);
		}
	}
}
