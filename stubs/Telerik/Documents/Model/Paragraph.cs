// Stand-in for Telerik UI for WPF: blocks and paragraphs of a RadDocument
// (Telerik.Windows.Documents.Model.Block and Paragraph). A value a paragraph does not set
// itself is read from its style, then from the document's style.
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model.Styles;

namespace Telerik.Windows.Documents.Model
{
	public abstract class Block : DocumentElement
	{
		private StyleDefinition _style;

		/// <summary>
		/// A new block has a style of its own, empty, so that what it does not set is read from
		/// the document's style.
		/// </summary>
		internal Block()
		{
			_style = new StyleDefinition(this);
			Values = new LocalValues(this, () => Style?.Values ?? Document?.Style.Values);
		}

		public StyleDefinition Style
		{
			get { return _style; }
			set
			{
				_style = value;
				Document?.OnContentChanged();
			}
		}

		internal LocalValues Values { get; }
	}

	public class Paragraph : Block
	{
		public Paragraph()
		{
			Inlines = new InlineCollection(this);
			Properties = new ParagraphProperties(Values);
		}

		public InlineCollection Inlines { get; }

		public RadTextAlignment TextAlignment
		{
			get { return Properties.TextAlignment; }
			set { Properties.TextAlignment = value; }
		}

		public double SpacingBefore
		{
			get { return Properties.SpacingBefore; }
			set { Properties.SpacingBefore = value; }
		}

		internal ParagraphProperties Properties { get; }
	}
}
