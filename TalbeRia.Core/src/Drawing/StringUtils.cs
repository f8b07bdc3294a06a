/*
 * Converts points, rectangles, sizes and colors to text and back. Numbers are written and read
 * with the given culture and joined by its TextInfo.ListSeparator, so a value parses back reliably
 * only with the culture it was written with. Colors use hex digits and ignore the culture.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace TalbeRia.Core.Drawing
{
    public static class StringUtils
    {
        public static string ToString(this PointF point, CultureInfo culture)
        {
            StringBuilder pointData = new StringBuilder();

            pointData.Append(Convert.ToString(point.X, culture));
            pointData.Append(culture.TextInfo.ListSeparator);
            pointData.Append(Convert.ToString(point.Y, culture));

            return pointData.ToString();
        }

        public static string ToString(this RectangleF rect, CultureInfo culture)
        {
            StringBuilder rectData = new StringBuilder();

            rectData.Append(Convert.ToString(rect.X, culture));
            rectData.Append(culture.TextInfo.ListSeparator);
            rectData.Append(Convert.ToString(rect.Y, culture));
            rectData.Append(culture.TextInfo.ListSeparator);
            rectData.Append(Convert.ToString(rect.Width, culture));
            rectData.Append(culture.TextInfo.ListSeparator);
            rectData.Append(Convert.ToString(rect.Height, culture));

            return rectData.ToString();
        }

        public static string ToString(this SizeF size, CultureInfo culture)
        {
            StringBuilder rectData = new StringBuilder();

            rectData.Append(Convert.ToString(size.Width, culture));
            rectData.Append(culture.TextInfo.ListSeparator);
            rectData.Append(Convert.ToString(size.Height, culture));

            return rectData.ToString();
        }

        public static string ToString(this Color color, CultureInfo culture)
        {
            // Opaque colors get six hex digits; any other alpha is written first, e.g. A=128,
            // R=255, G=0, B=0 gives #80FF0000.
            if (color.A != 255)
            {
                return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
            }
            else
            {
                return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            }
        }

        public static PointF ParsePoint(string pointStr, CultureInfo culture)
        {
            // Tokens after the second are ignored; fewer than two throws IndexOutOfRangeException,
            // and a non-numeric token makes float.Parse throw.
            var values = pointStr.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
            return new PointF(float.Parse(values[0], culture), float.Parse(values[1], culture));
        }

        public static RectangleF ParseRectangle(string rectStr, CultureInfo culture)
        {
            var values = rectStr.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
            // Expects X, Y, Width and Height in that order, the same order the RectangleF overload
            // of ToString writes them.
            return new RectangleF(float.Parse(values[0], culture), float.Parse(values[1], culture), float.Parse(values[2], culture), float.Parse(values[3], culture));
        }

        public static SizeF ParseSize(string sizeStr, CultureInfo culture)
        {
            var values = sizeStr.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.None);
            // Same splitting rules as ParsePoint, reading Width then Height.
            return new SizeF(float.Parse(values[0], culture), float.Parse(values[1], culture));
        }

        public static Color ParseColor(string colorStr)
        {
            // TrimStart drops every leading '#', not just one, before the digits are read.
            colorStr = colorStr.TrimStart(new char[] { '#' });

            int startIndex = 0;

            Byte alpha = 255;
            // More than six digits means an alpha pair comes first: #80FF0000 gives alpha 128 then
            // red 255, while #FF0000 keeps alpha 255. Fewer than six digits make Substring throw.
            if (colorStr.Length > 6)
            {
                alpha = Convert.ToByte(colorStr.Substring(startIndex, 2), 16);
                startIndex += 2;
            }

            Byte red = Convert.ToByte(colorStr.Substring(startIndex, 2), 16);
            startIndex += 2;

            Byte green = Convert.ToByte(colorStr.Substring(startIndex, 2), 16);
            startIndex += 2;

            Byte blue = Convert.ToByte(colorStr.Substring(startIndex, 2), 16);

            return Color.FromArgb(alpha, red, green, blue);
        }
    }
}
