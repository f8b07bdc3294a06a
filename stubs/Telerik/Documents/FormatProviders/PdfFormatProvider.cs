// Stand-in for Telerik UI for WPF: PdfFormatProvider (Telerik.Windows.Documents.FormatProviders.Pdf).
// It hands the writing on to PDFsharp: one page per section, of the section's page size, with the
// section's images drawn on it one below the other inside its margin, each at its own size.
// Text is not drawn.
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
	public class PdfFormatProvider
	{
		public void Export(RadDocument document, Stream output)
		{
			using (var pdf = new PdfDocument())
			{
				foreach (var section in document.Sections)
				{
					var page = pdf.AddPage();
					page.Width = XUnit.FromPoint(Unit.DipToPoint(section.PageSize.Width));
					page.Height = XUnit.FromPoint(Unit.DipToPoint(section.PageSize.Height));
					var margin = Unit.DipToPoint(section.PageMargin.All);
					var top = margin;
					using (var graphics = XGraphics.FromPdfPage(page))
					{
						foreach (var image in section.Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines.OfType<ImageInline>()))
						{
							var source = image.Source;
							var encoder = new PngBitmapEncoder();
							encoder.Frames.Add(BitmapFrame.Create(source));
							using (var png = new MemoryStream())
							{
								encoder.Save(png);
								png.Position = 0;
								using (var picture = XImage.FromStream(png))
								{
									// The bitmap's own size in points: its pixels at its resolution.
									var height = source.PixelHeight * 72.0 / source.DpiY;
									graphics.DrawImage(picture, margin, top, source.PixelWidth * 72.0 / source.DpiX, height);
									top += height;
								}
							}
						}
					}
				}
				pdf.Save(output, false);
			}
		}
	}
}
