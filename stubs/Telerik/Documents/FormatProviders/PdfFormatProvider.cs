// Stand-in for Telerik UI for WPF: PdfFormatProvider (Telerik.Windows.Documents.FormatProviders.Pdf).
// A renderer, so a plain stand-in: it writes a valid PDF with one blank page per section, of
// the section's page size, and draws none of the content.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
	public class PdfFormatProvider
	{
		public void Export(RadDocument document, Stream output)
		{
			var sections = document.Sections.ToList();
			var objects = new List<string>
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [" + string.Concat(sections.Select((s, i) => (i + 3) + " 0 R ")) + "] /Count " + sections.Count + " >>",
			};
			objects.AddRange(sections.Select(s => string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] >>",
				Unit.DipToPoint(s.PageSize.Width), Unit.DipToPoint(s.PageSize.Height))));

			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Count; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
			}

			var xref = pdf.Length;
			pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
			foreach (var offset in offsets)
				pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
			pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");

			var bytes = Encoding.ASCII.GetBytes(pdf.ToString());
			output.Write(bytes, 0, bytes.Length);
		}
	}
}
