/*
 * Cubic Bezier path segment made of three points. It can write itself as culture-formatted text
 * and read runs of point triples out of a path string. TryParse works on a shared ParsingContext,
 * which supplies the culture and the separator pattern and caches the compiled regex under the key
 * "BezierSegment". The caller passes the remaining path text by ref, and each successful parse
 * shortens it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using TalbeRia.Core.Drawing;
using System.Text.RegularExpressions;
using System.Linq;

namespace TalbeRia.Core.Media
{
    public class BezierSegment : PathSegment
    {
        private PointF m_Point1;
        private PointF m_Point2;
        private PointF m_Point3;

        public BezierSegment(PointF point1, PointF point2, PointF point3, bool isStroked)
        {
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
            IsStroked = isStroked;
        }

        public PointF Point1
        {
            get { return m_Point1; }
            set { m_Point1 = value; }
        }

        public PointF Point2
        {
            get { return m_Point2; }
            set { m_Point2 = value; }
        }

        public PointF Point3
        {
            get { return m_Point3; }
            set { m_Point3 = value; }
        }

        /// <summary>
        /// Writes only the three points, joined by the culture's list separator, with no command
        /// letter in front.
        /// </summary>
        public override string ToString(System.Globalization.CultureInfo culture)
        {
            var result = new StringBuilder();

            result.Append(StringUtils.ToString(Point1, culture));
            result.Append(culture.TextInfo.ListSeparator);
            result.Append(StringUtils.ToString(Point2, culture));
            result.Append(culture.TextInfo.ListSeparator);
            result.Append(StringUtils.ToString(Point3, culture));

            return result.ToString();
        }

        /// <summary>
        /// Returns false and leaves streamString untouched unless the text starts with C or B.
        /// Otherwise it consumes the letter, adds one stroked segment per matched triple, and
        /// returns true, even when no triple matched.
        /// </summary>
        internal static bool TryParse(ref string streamString, ICollection<PathSegment> data, PathFigure.ParsingContext parsingContext)
        {
            if (!streamString.StartsWith(@"C") && !streamString.StartsWith(@"B"))
                return false;


            Regex regex;
            // Coordinates in the pattern are unsigned decimals with '.' or ',' as the decimal
            // mark. Text starting with a sign or an exponent ends the loop. The doubled braces
            // turn into a literal {1} quantifier after string.Format.
            if (!parsingContext.TryGetRegex(@"BezierSegment", out regex))
            {
                // The pattern is cached in the parsing context so it is built once per context.
                regex = new Regex(string.Format(@"^(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?){{1}}(?:{0})(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?){{1}}(?:{0})(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?){{1}}", parsingContext.GetSeparatorRegex(), parsingContext.GetCulture().TextInfo.ListSeparator));
                parsingContext.AddRegex(@"BezierSegment", regex);
            }


            // The pattern is anchored with ^, so every match has to begin at the front of the text
            // that remains after the command letter.
            streamString = streamString.Remove(0, 1);

            var match = regex.Match(streamString);
            while (match.Success)
            {
                var point1 = StringUtils.ParsePoint(match.Groups[1].Value, parsingContext.GetCulture());
                var point2 = StringUtils.ParsePoint(match.Groups[2].Value, parsingContext.GetCulture());
                var point3 = StringUtils.ParsePoint(match.Groups[3].Value, parsingContext.GetCulture());

                data.Add(new BezierSegment(point1, point2, point3, true));

                // Cutting the match and any following whitespace brings the next triple to the
                // front. The loop stops at the first text that is not a triple, such as the next
                // command letter, and leaves that text for the caller.
                streamString = streamString.Remove(0, match.Length).TrimStart();
                match = regex.Match(streamString);
            }

            return true;
        }
    }
}
