/*
 * Ellipse shape described by a center and two radii. It round-trips through a compact text form:
 * "E", the radii separated by a comma, a space, then the center point.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using TalbeRia.Core.Drawing;

namespace TalbeRia.Core.Media
{
    public class EllipseGeometry : Geometry
    {
        private float m_RadiusX;
        private float m_RadiusY;
        private PointF m_Center;


        public EllipseGeometry(PointF center, float radiusX, float radiusY)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }

        /// <summary>
        /// Empty rectangles are rejected, meaning zero or negative width or height. Example: rect
        /// (10,20,40,30) gives RadiusX 20 and RadiusY 15, and Center (30,35) is the rectangle's
        /// middle.
        /// </summary>
        public EllipseGeometry(RectangleF rect)
        {
            if (rect.IsEmpty)
                throw new ArgumentException();

            RadiusX = (rect.Right - rect.X) * 0.5f;
            RadiusY = (rect.Bottom - rect.Y) * 0.5f;
            Center = new PointF(rect.X + RadiusX, rect.Y + RadiusY);
        }
        

        public float RadiusX
        {
            get { return m_RadiusX; }
            set { m_RadiusX = value; }
        }

        public float RadiusY
        {
            get { return m_RadiusY; }
            set { m_RadiusY = value; }
        }

        public PointF Center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }


        /// <summary>
        /// With the invariant culture, the ellipse above is written as "E20,15 30,35".
        /// </summary>
        public override string ToString(System.Globalization.CultureInfo culture)
        {
            return string.Format(
                "E{0},{1} {2}",
                RadiusX.ToString(culture),
                RadiusY.ToString(culture),
                StringUtils.ToString(Center, culture)
                );
        }

        /// <summary>
        /// Returns null when the text does not match. Example: "E20,15 30,35" parses to radii 20
        /// and 15 and center (30,35). Numbers are read with the given culture, so the culture has
        /// to agree with the decimal mark used in the text.
        /// </summary>
        public static EllipseGeometry Parse(string geomString, System.Globalization.CultureInfo culture)
        {
            var match = Regex.Match(geomString, @"^E(\d+(?:[\.,]\d+)?),(\d+(?:[\.,]\d+)?)(?:\s+(\d+(?:[\.,]\d+)?,\d+(?:[\.,]\d+)?)$|\s+F(\d+))?");
            if (!match.Success)
                return null;

            var radiusX = float.Parse(match.Groups[1].Value, culture);
            var radiusY = float.Parse(match.Groups[2].Value, culture);

            var center = StringUtils.ParsePoint(match.Groups[3].Value, culture);

            return new EllipseGeometry(center, radiusX, radiusY);
        }
    }
}
