// Stand-in for Telerik UI for WPF: the selection of a RadDocument
// (Telerik.Windows.Documents.Model DocumentSelection and its ranges). The stand-in takes no
// mouse or keyboard input, so a selection is made by code only (SelectAll).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Documents.Model
{
	public class DocumentSelection
	{
		private readonly RadDocument _document;

		internal DocumentSelection(RadDocument document)
		{
			_document = document;
			Ranges = new SelectionRangeCollection();
		}

		public SelectionRangeCollection Ranges { get; }

		public void SelectAll()
		{
			var start = new DocumentPosition(_document);
			var end = new DocumentPosition(_document);
			start.MoveToFirstPositionInDocument();
			end.MoveToLastPositionInDocument();

			Ranges.Items.Clear();
			Ranges.Items.Add(new SelectionRange(start, end));
		}

		/// <summary>
		/// Each paragraph of the text ends with a new line, but for the last one.
		/// </summary>
		public string GetSelectedText()
		{
			return string.Concat(_document.GetPieces().Where(p => Ranges.Any(r => p.Start >= r.StartPosition.Offset && p.Start < r.EndPosition.Offset)).Select(p => p.Text));
		}

		/// <summary>
		/// What an edit applies to: the pieces the selection overlaps or, when nothing is
		/// selected, the piece before the caret (the first piece when the caret is at the start).
		/// </summary>
		internal List<DocumentPiece> GetTargetPieces()
		{
			var pieces = _document.GetPieces();
			var selected = pieces.Where(p => Ranges.Any(r => p.Start < r.EndPosition.Offset && r.StartPosition.Offset < p.Start + p.Length)).ToList();
			if (selected.Count > 0)
				return selected;

			var caret = _document.CaretPosition.Offset;
			var atCaret = pieces.LastOrDefault(p => p.Start < caret) ?? pieces.FirstOrDefault();
			return atCaret != null ? new List<DocumentPiece> { atCaret } : selected;
		}
	}

	public class SelectionRange
	{
		internal SelectionRange(DocumentPosition start, DocumentPosition end)
		{
			StartPosition = start;
			EndPosition = end;
		}

		public DocumentPosition StartPosition { get; }

		public DocumentPosition EndPosition { get; }
	}

	public class SelectionRangeCollection : IEnumerable<SelectionRange>
	{
		internal List<SelectionRange> Items { get; } = new List<SelectionRange>();

		public int Count
		{
			get { return Items.Count; }
		}

		public SelectionRange First
		{
			get { return Items.FirstOrDefault(); }
		}

		public IEnumerator<SelectionRange> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
