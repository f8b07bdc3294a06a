// Stand-in for Splat's WPF conversions: the System.Drawing points, sizes, rectangles, colours and
// bitmaps the project's own code works with, turned into their WPF counterparts and back.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingColor = System.Drawing.Color;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using WpfPoint = System.Windows.Point;
using WpfRect = System.Windows.Rect;
using WpfSize = System.Windows.Size;

namespace Splat
{
    /// <summary>
    /// Points, sizes and rectangles; WPF holds doubles, System.Drawing floats.
    /// </summary>
    public static class PointSizeRectConversions
    {
        public static WpfPoint ToNative(this PointF point)
        {
            return new WpfPoint(point.X, point.Y);
        }

        public static PointF FromNative(this WpfPoint point)
        {
            return new PointF((float)point.X, (float)point.Y);
        }

        public static SizeF FromNative(this WpfSize size)
        {
            return new SizeF((float)size.Width, (float)size.Height);
        }

        public static WpfRect ToNative(this RectangleF rect)
        {
            return new WpfRect(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    /// <summary>
    /// Colours and solid brushes, channel for channel with alpha.
    /// </summary>
    public static class ColorConversions
    {
        public static Color ToNative(this DrawingColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static SolidColorBrush ToNativeBrush(this DrawingColor color)
        {
            var brush = new SolidColorBrush(color.ToNative());
            brush.Freeze();
            return brush;
        }

        public static DrawingColor FromNative(this Color color)
        {
            return DrawingColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    /// <summary>
    /// A loaded bitmap as a WPF image source, decoded from its PNG encoding.
    /// </summary>
    public static class BitmapConversions
    {
        public static BitmapSource ToNative(this IBitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(CompressedBitmapFormat.Png, 1, stream).Wait();
                stream.Position = 0;
                // OnLoad decodes at once, so the stream can be closed; the frozen result may be
                // used on any thread.
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
