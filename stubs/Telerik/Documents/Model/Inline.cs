// Stand-in for Telerik UI for WPF: the inlines of a paragraph (Telerik.Windows.Documents.Model
// Inline, Span, Break, ImageInline). A value a span does not set itself is read from its
// paragraph, then the paragraph's style, then the document's style.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

namespace Telerik.Windows.Documents.Model
{
	public abstract class Inline : DocumentElement
	{
		internal Inline()
		{
		}
	}

	public class Span : Inline
	{
		private string _text = string.Empty;

		public Span()
		{
			Values = new LocalValues(this, () => (Parent as Paragraph)?.Values);
			Properties = new SpanProperties(Values);
		}

		public Span(string text)
			: this()
		{
			_text = text ?? string.Empty;
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? string.Empty;
				Document?.OnContentChanged();
			}
		}

		public FontFamily FontFamily
		{
			get { return Properties.FontFamily; }
			set { Properties.FontFamily = value; }
		}

		public double FontSize
		{
			get { return Properties.FontSize; }
			set { Properties.FontSize = value; }
		}

		public FontWeight FontWeight
		{
			get { return Properties.FontWeight; }
			set { Properties.FontWeight = value; }
		}

		public FontStyle FontStyle
		{
			get { return Properties.FontStyle; }
			set { Properties.FontStyle = value; }
		}

		public Color ForeColor
		{
			get { return Properties.ForeColor; }
			set { Properties.ForeColor = value; }
		}

		public IUnderlineUIDecorationProvider UnderlineDecoration
		{
			get { return Properties.UnderlineDecoration; }
			set { Properties.UnderlineDecoration = value; }
		}

		internal LocalValues Values { get; }

		internal SpanProperties Properties { get; }
	}

	public class Break : Inline
	{
		public Break(BreakType type)
		{
			Type = type;
		}

		internal BreakType Type { get; }
	}

	/// <summary>
	/// This stub offers only LineBreak, unlike Telerik's BreakType, which also has page and column
	/// breaks.
	/// </summary>
	public enum BreakType
	{
		LineBreak,
	}

	public class ImageInline : Inline
	{
		public ImageInline(WriteableBitmap source)
		{
			Source = source;
		}

		internal WriteableBitmap Source { get; }
	}
}
