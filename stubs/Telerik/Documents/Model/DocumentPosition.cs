// Stand-in for Telerik UI for WPF: a place in a RadDocument (Telerik.Windows.Documents.Model.DocumentPosition),
// counted as in RadDocument.GetPieces. Two positions are equal when they are at the same place
// of the same document.
using System;

namespace Telerik.Windows.Documents.Model
{
	public class DocumentPosition
	{
		private readonly RadDocument _document;

		public DocumentPosition(RadDocument document)
		{
			_document = document;
		}

		public event EventHandler LocationChanged;

		internal int Offset { get; private set; }

		public void MoveToFirstPositionInDocument()
		{
			MoveTo(0);
		}

		public void MoveToLastPositionInDocument()
		{
			MoveTo(_document.LastOffset);
		}

		public static bool operator ==(DocumentPosition left, DocumentPosition right)
		{
			if (ReferenceEquals(left, right))
				return true;

			if (left is null || right is null)
				return false;

			return left._document == right._document && left.Offset == right.Offset;
		}

		public static bool operator !=(DocumentPosition left, DocumentPosition right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is DocumentPosition other && this == other;
		}

		public override int GetHashCode()
		{
			return Offset;
		}

		private void MoveTo(int offset)
		{
			Offset = offset;
			LocationChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
