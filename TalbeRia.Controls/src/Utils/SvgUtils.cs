/*
 * Measures SVG markup by rendering it to a WPF drawing with SharpVectors and reading that
 * drawing's bounds.
 */
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System.IO;
using System.Windows;

namespace TalbeRia.Controls.Utils
{
    public static class SvgUtils
    {
        public static Size GetSvgSize(string svg)
        {
            using (FileSvgReader fileSvgReader = new FileSvgReader(false, false, (DirectoryInfo)null, new WpfDrawingSettings()))
            {
                using (Stream stream = IOUtils.ReadString(svg))
                {
                    fileSvgReader.Read(stream);
                }

                // The size is the width and height of the rendered content's bounding box.
                return fileSvgReader.Drawing.Bounds.Size;
            }
        }
    }
}
