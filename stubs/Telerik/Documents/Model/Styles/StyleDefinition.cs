// Stand-in for Telerik UI for WPF: a style of a RadDocument (Telerik.Windows.Documents.Model.Styles).
// The document's own style holds the defaults; a paragraph's style reads what it does not set
// from the style of the document the paragraph is in.
namespace Telerik.Windows.Documents.Model.Styles
{
	public class StyleDefinition
	{
		public StyleDefinition(DocumentElement owner)
		{
			Values = new LocalValues(owner, () => owner is RadDocument ? null : owner.Document?.Style.Values);
			SpanProperties = new SpanProperties(Values);
			ParagraphProperties = new ParagraphProperties(Values);
		}

		public string Name { get; set; }

		public SpanProperties SpanProperties { get; }

		public ParagraphProperties ParagraphProperties { get; }

		internal LocalValues Values { get; }
	}
}
