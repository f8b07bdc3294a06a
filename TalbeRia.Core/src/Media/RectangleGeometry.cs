/*
 * Stores a rectangle plus two radii and round-trips them through a culture-dependent text form.
 * ToString writes the rectangle via StringUtils and then both radii, and Parse splits that text
 * back into three parts with a regular expression, rebuilding the object through the constructor
 * and property setters. Radii start at zero unless set.
 */
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using TalbeRia.Core.Drawing;

namespace TalbeRia.Core.Media
{
    public class RectangleGeometry : Geometry
    {
        private float radiusX;
        private float radiusY;
        private RectangleF rect;

        public RectangleGeometry(RectangleF rect)
        {
            this.Rect = rect;
        }

        public float RadiusX
        {
            get { return this.radiusX; }
            set { this.radiusX = value; }
        }

        public float RadiusY
        {
            get { return this.radiusY; }
            set { this.radiusY = value; }
        }

        public RectangleF Rect
        {
            get { return this.rect; }
            set { this.rect = value; }
        }

        public override string ToString(CultureInfo culture)
        {
            // An R, then the rectangle fields joined by the list separator; the two radii follow
            // after spaces.
            return string.Format("R{0} {1} {2}", StringUtils.ToString(this.Rect, culture),
                                                            this.RadiusX.ToString(culture),
                                                            this.RadiusY.ToString(culture));
        }

        public static RectangleGeometry Parse(string geomString, CultureInfo culture)
        {
            // Group 1 is the rectangle after the R, groups 2 and 3 the radii.
            var rectMatch = Regex.Match(geomString, @"^R(\S+)\s+(\S+)\s+(\S+)");
            // Text not shaped like R plus three whitespace-separated parts gives null, but a
            // matching string with a bad number makes float.Parse throw instead.
            if (!rectMatch.Success)
            {
                return null;
            }

            var rect = StringUtils.ParseRectangle(rectMatch.Groups[1].Value, culture);
            // Parsing must use the culture that wrote the text, since the decimal separator
            // differs by culture.
            var radiusX = float.Parse(rectMatch.Groups[2].Value, culture);
            var radiusY = float.Parse(rectMatch.Groups[3].Value, culture);

            return new RectangleGeometry(rect) { RadiusX = radiusX, RadiusY = radiusY };
        }
    }
}
