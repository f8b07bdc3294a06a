/*
 * Represents a straight line between two points and converts it to and from text. ToString writes
 * an "L" command followed by both points in the given culture, and Parse reads that form back with
 * one regular expression into a new LineGeometry.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using TalbeRia.Core.Drawing;

namespace TalbeRia.Core.Media
{
    public class LineGeometry : Geometry
    {
        private PointF m_StartPoint;
        private PointF m_EndPoint;

        public LineGeometry(PointF startPoint, PointF endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public PointF StartPoint
        {
            get { return m_StartPoint; }
            set { m_StartPoint = value; }
        }

        public PointF EndPoint
        {
            get { return m_EndPoint; }
            set { m_EndPoint = value; }
        }

        public override string ToString(System.Globalization.CultureInfo culture)
        {
            // Writes the points separated by a space, as Parse expects.
            return string.Format("L{0} {1}", 
                StringUtils.ToString(StartPoint, culture), 
                StringUtils.ToString(EndPoint, culture));
        }

        /// <summary>
        /// Only the start is anchored, so text after the match is ignored. The pattern accepts
        /// unsigned digits only; for example "L1,2 3.5,4" gives groups "1,2" and "3.5,4".
        /// </summary>
        public static LineGeometry Parse(string geomString, System.Globalization.CultureInfo culture)
        {
            // Needs two points separated by whitespace; a trailing F with an optional digit is
            // accepted but ignored.
            var match = Regex.Match(geomString, @"^L(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?)\s+(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?)(?:\s+F(\d)?)?");

            // A non-matching string yields null rather than an exception, so callers must check
            // the result.
            if (!match.Success)
                return null;

            var startPopint = StringUtils.ParsePoint(match.Groups[1].Value, culture);
            var endPoint = StringUtils.ParsePoint(match.Groups[2].Value, culture);

            return new LineGeometry(startPopint, endPoint);
        }
    }
}
