// Stand-in for Telerik UI for WPF: RadDocument, the document that RadRichTextBox shows and
// edits (Telerik.Windows.Documents.Model). It holds the sections, paragraphs and spans put in
// it, a default style, its undo history, a selection and a caret.
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.History;
using Telerik.Windows.Documents.Model.Styles;

namespace Telerik.Windows.Documents.Model
{
	public class RadDocument : DocumentElement
	{
		public RadDocument()
		{
			Sections = new DocumentElementCollection<Section>(this);
			Style = new StyleDefinition(this);
			History = new DocumentHistory();
			Selection = new DocumentSelection(this);
			CaretPosition = new DocumentPosition(this);
		}

		public DocumentElementCollection<Section> Sections { get; }

		/// <summary>
		/// The document's default style: what no paragraph, paragraph style or span sets is read
		/// from here.
		/// </summary>
		public StyleDefinition Style { get; }

		public DocumentHistory History { get; }

		public DocumentSelection Selection { get; }

		public DocumentPosition CaretPosition { get; }

		public double ParagraphDefaultSpacingBefore { get; set; }

		public event EventHandler DocumentContentChanged;

		internal override RadDocument Document
		{
			get { return this; }
		}

		/// <summary>
		/// The last place the caret can take: before the mark that ends the last paragraph.
		/// </summary>
		internal int LastOffset
		{
			get { return Math.Max(0, GetPieces().Sum(p => p.Length) - 1); }
		}

		internal void OnContentChanged()
		{
			DocumentContentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The document as a run of pieces, each with its place: a span takes one place per
		/// character, a line break or image one place, and the end of each paragraph one place.
		/// </summary>
		internal List<DocumentPiece> GetPieces()
		{
			var pieces = new List<DocumentPiece>();
			var offset = 0;
			foreach (var paragraph in Sections.SelectMany(s => s.Blocks).OfType<Paragraph>())
			{
				foreach (var inline in paragraph.Inlines)
				{
					var span = inline as Span;
					var piece = new DocumentPiece(paragraph, inline, offset, span != null ? span.Text.Length : 1,
						span != null ? span.Text : inline is Break ? Environment.NewLine : string.Empty);
					pieces.Add(piece);
					offset += piece.Length;
				}

				pieces.Add(new DocumentPiece(paragraph, null, offset, 1, Environment.NewLine));
				offset++;
			}

			return pieces;
		}
	}

	internal class DocumentPiece
	{
		internal DocumentPiece(Paragraph paragraph, Inline inline, int start, int length, string text)
		{
			Paragraph = paragraph;
			Inline = inline;
			Start = start;
			Length = length;
			Text = text;
		}

		internal Paragraph Paragraph { get; }

		/// <summary>
		/// Null for the mark that ends the paragraph.
		/// </summary>
		internal Inline Inline { get; }

		internal int Start { get; }

		internal int Length { get; }

		internal string Text { get; }
	}
}
