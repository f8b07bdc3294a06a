using System.Linq;
using TalbeRia.Controls.Utils;
using Telerik.Windows.Documents.Model;
using TextAlignment = TalbeRia.Core.Diagrams.TextAlignment;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
	public partial class TelerikParagraphDiagramItem
	{
		public partial class RadDocumentPropertyProxy
		{
			/// <summary>
			/// The alignment of the text's first paragraph, which falls back to the document's
			/// style; Left while there is no document.
			/// </summary>
			private object GetTextAlignment()
			{
				var document = _item.Document;
				if (document == null)
					return TextAlignment.Left;

				var paragraph = document.Sections.First?.Blocks.OfType<Paragraph>().FirstOrDefault();
				var alignment = paragraph?.TextAlignment ?? document.Style.ParagraphProperties.TextAlignment;
				return (TextAlignment)alignment.ToNative();
			}
		}
	}
}
