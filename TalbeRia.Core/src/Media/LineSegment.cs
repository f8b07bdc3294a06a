/*
 * Straight-line path segment ending at one point. It writes that point as culture-formatted text,
 * and it reads runs of points after an L or l command from a path string, sharing the regex cache
 * and culture of a ParsingContext.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TalbeRia.Core.Drawing;
using System.Text.RegularExpressions;

namespace TalbeRia.Core.Media
{
    public class LineSegment : PathSegment
    {
        private PointF m_Point;

        public LineSegment(PointF point, bool isStroked)
        {
            Point = point;
            IsStroked = isStroked;
        }

        public PointF Point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public override string ToString(System.Globalization.CultureInfo culture)
        {
            return TalbeRia.Core.Drawing.StringUtils.ToString(Point, culture);
        }

        /// <summary>
        /// Same contract as the Bezier parser. It returns false without touching the text unless it
        /// starts with L or l, otherwise it consumes the letter and returns true even when no point
        /// follows.
        /// </summary>
        internal static bool TryParse(ref string streamString, ICollection<PathSegment> data, PathFigure.ParsingContext parsingContext)
        {
            if (!streamString.StartsWith(@"L") && !streamString.StartsWith(@"l"))
                return false;


            Regex regex;
            if (!parsingContext.TryGetRegex(@"LineSegment", out regex))
            {
                // Each match is one unsigned point followed by whatever the context's separator
                // pattern accepts, so that separator is consumed together with the point.
                regex = new Regex(@"^(\d+(?:[.,]\d+)?,\d+(?:[.,]\d+)?)" + parsingContext.GetSeparatorRegex());
                parsingContext.AddRegex(@"LineSegment", regex);
            }


            streamString = streamString.Remove(0, 1);

            var match = regex.Match(streamString);
            while (match.Success)
            {
                var point = StringUtils.ParsePoint(match.Groups[1].Value, parsingContext.GetCulture());
                data.Add(new LineSegment(point, true));

                // Removing the match and trailing whitespace puts the next point at the front.
                // Parsing stops at the first text that does not fit, and that text is left for the
                // caller.
                streamString = streamString.Remove(0, match.Length).TrimStart();
                match = regex.Match(streamString);
            }

            return true;
        }
    }
}
