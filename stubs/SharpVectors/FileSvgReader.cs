// Stand-in for SharpVectors, the SVG renderer (SharpVectors.Converters.FileSvgReader and
// SharpVectors.Renderers.Wpf.WpfDrawingSettings). A renderer, so a plain stand-in: it draws none
// of the SVG's shapes. Its drawing is one transparent rectangle over the SVG's viewport (the
// root's viewBox, else its width and height), so the drawing's bounds are the picture's area;
// with neither, the drawing is empty.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Converters
{
	public class FileSvgReader : IDisposable
	{
		public FileSvgReader(bool saveXaml, bool saveZaml, DirectoryInfo workingDirectory, WpfDrawingSettings settings)
		{
		}

		public DrawingGroup Drawing { get; private set; }

		public DrawingGroup Read(Stream stream)
		{
			XElement root;
			using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
				root = XDocument.Load(reader).Root;

			var viewBox = Numbers((string) root.Attribute("viewBox"));
			var width = Numbers((string) root.Attribute("width")).FirstOrDefault();
			var height = Numbers((string) root.Attribute("height")).FirstOrDefault();

			Drawing = new DrawingGroup();
			if (viewBox.Length == 4)
				AddArea(new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]));
			else if (width > 0 && height > 0)
				AddArea(new Rect(0, 0, width, height));

			return Drawing;
		}

		public void Dispose()
		{
		}

		private void AddArea(Rect area)
		{
			Drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(area)));
		}

		/// <summary>
		/// The numbers of an attribute such as "0 0 24 24" or "24px"; none when it is missing.
		/// </summary>
		private static double[] Numbers(string value)
		{
			return Regex.Matches(value ?? string.Empty, @"-?\d*\.?\d+(?:[eE][-+]?\d+)?")
				.Cast<Match>()
				.Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture))
				.ToArray();
		}
	}
}

namespace SharpVectors.Renderers.Wpf
{
	public class WpfDrawingSettings
	{
	}
}
