// Stand-in for Telerik UI for WPF: TxtFormatProvider (Telerik.Windows.Documents.FormatProviders.Txt),
// which writes the whole text of a RadDocument as plain text, a new line between paragraphs.
using System.Linq;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
	public class TxtFormatProvider
	{
		public string Export(RadDocument document)
		{
			return string.Concat(document.GetPieces().Select(p => p.Text));
		}
	}
}
