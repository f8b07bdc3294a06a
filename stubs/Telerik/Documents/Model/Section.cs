// Stand-in for Telerik UI for WPF: a section of a RadDocument (Telerik.Windows.Documents.Model.Section):
// its blocks and the size and margins of its pages.
using System.Windows;
using Telerik.Windows.Documents.Layout;

namespace Telerik.Windows.Documents.Model
{
	public class Section : DocumentElement
	{
		public Section()
		{
			Blocks = new DocumentElementCollection<Block>(this);
		}

		public DocumentElementCollection<Block> Blocks { get; }

		/// <summary>
		/// In device-independent pixels; a new section has a Letter page (8.5 x 11 in).
		/// </summary>
		public Size PageSize { get; set; } = new Size(816, 1056);

		public Padding PageMargin { get; set; }
	}
}
