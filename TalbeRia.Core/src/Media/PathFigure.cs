/*
 * Models one figure of SVG-style path data: a start point, an ordered list of segments, and closed
 * and filled flags. ToString writes M, the start point, each run of same-type segments under one
 * command letter, and z when closed. Parse reverses this: it reads the start point with a regex,
 * sets IsClosed from a trailing z, then hands the rest of the string to the line and Bézier
 * segment parsers in turn. A ParsingContext made per call carries the culture and a regex cache
 * keyed by segment type.
 */
using TalbeRia.Core.Drawing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TalbeRia.Core.Media
{
    /// <summary>
    /// Figure in SVG path Data.
    /// </summary>
    /// <remarks>
    /// http://www.w3.org/TR/SVG/paths.html#PathData.
    /// </remarks>
    public class PathFigure
    {
        private Collection<PathSegment> segments;

        private bool isClosed;
        private bool isFilled;
        private PointF startPoint;

        public PathFigure()
        {
            this.segments = new Collection<PathSegment>();
            // New figures are filled but not closed; ToString never writes IsFilled, so it does
            // not survive a round trip through Parse.
            this.IsFilled = true;
        }

        /// <summary>
        /// Indicates whether the figure's outline is closed.
        /// </summary>
        public bool IsClosed
        {
            get { return this.isClosed; }
            set { this.isClosed = value; }
        }

        /// <summary>
        /// Indicates whether the figure is filled.
        /// </summary>
        public bool IsFilled
        {
            get { return this.isFilled; }
            set { this.isFilled = value; }
        }

        /// <summary>
        /// The point where the figure's outline begins.
        /// </summary>
        public PointF StartPoint
        {
            get { return this.startPoint; }
            set { this.startPoint = value; }
        }

        /// <summary>
        /// The Segment that this figure contains.
        /// </summary>
        public Collection<PathSegment> Segments
        {
            get { return this.segments; }
        }

        public string ToString(CultureInfo culture)
        {
            StringBuilder figureData = new StringBuilder();
            // The start point uses the culture's list separator, so point (10, 20) under en-US is
            // written as M10,20.
            figureData.Append('M');
            figureData.Append(StringUtils.ToString(this.StartPoint, culture));

            // Append the shapes.
            AppendString(this.segments, figureData, culture);

            // Add a closing token if needed.
            if (this.IsClosed)
            {
                figureData.Append('z');
            }

            return figureData.ToString();
        }

        public static PathFigure Parse(string figureString, CultureInfo culture)
        {
            bool parsed = false;

            var tokens = new ParsingContext(culture);

            // Captures every character that follows the leading "M" up to the first letter: the
            // start point.
            var startPointMatch = new Regex(tokens.OuterBracket).Match(figureString);
            // Returns null rather than throwing when the string does not begin with an uppercase M
            // followed by a non-letter.
            if (!startPointMatch.Success)
            {
                return null;
            }

            var figure = new PathFigure
            { StartPoint = StringUtils.ParsePoint(startPointMatch.Groups[1].Value, culture), IsClosed = figureString.EndsWith("z") || figureString.EndsWith("Z") };

            // Removes the start-point text and every trailing z or Z, so "M0,0L10,0z" leaves
            // "L10,0" with IsClosed already true.
            figureString = figureString.Remove(0, startPointMatch.Length).TrimEnd(new char[] { 'z', 'Z' }).Trim();
            while (!string.IsNullOrEmpty(figureString))
            {
                // The non-short-circuit | runs both TryParse calls on each pass, each getting the
                // string by ref; the loop ends once the string is empty and throws when both
                // return false.
                if (!(parsed | LineSegment.TryParse(ref figureString, figure.Segments, tokens) |
                    BezierSegment.TryParse(ref figureString, figure.Segments, tokens)))
                {
                    throw new InvalidOperationException();
                }
            }

            return figure;
        }

        private static void AppendString(Collection<PathSegment> shapes, StringBuilder geomDataBuilder, CultureInfo culture)
        {
            // Maps each segment type to its command letter; any other PathSegment subclass makes
            // the lookup throw KeyNotFoundException.
            var types = new Dictionary<Type, string>
            {
                { typeof(LineSegment), "L" },
                { typeof(BezierSegment), "C" },
            };
            Type lastType = null;
            Type currentType;
            for (int i = 0; i < shapes.Count; i++)
            {
                currentType = shapes[i].GetType();
                // A letter is written only when the type changes, so two lines then a curve give
                // L<a> <b>C<c>, with a space between same-type segments.
                if (currentType != lastType)
                {
                    geomDataBuilder.Append(types[currentType]);
                }
                else if (i < shapes.Count)
                {
                    geomDataBuilder.Append(" ");
                }

                geomDataBuilder.Append(shapes[i].ToString(culture));

                lastType = currentType;
            }
        }

        /// <summary>
        /// Per-parse state: the culture, the start-point pattern and a regex cache keyed by segment
        /// type.
        /// </summary>
        internal class ParsingContext
        {
            private CultureInfo _culture;
            private string _OuterBracket;
            private Dictionary<string, Regex> _AllRegexs;
            public ParsingContext(CultureInfo culture)
            {
                _culture = culture;
                _OuterBracket = string.Format(@"^M([^a-zA-Z]+)", culture.NumberFormat.NumberDecimalSeparator, culture.TextInfo.ListSeparator);
                _AllRegexs = new Dictionary<string, Regex>();
            }
            public CultureInfo Culture { get { return _culture; } }
            public CultureInfo GetCulture() { return _culture; }
            /// <summary>
            /// What may follow a point: white space, the list separator, the next command letter
            /// or the end of the figure.
            /// </summary>
            public string GetSeparatorRegex() { return @"(?:\s+|" + Regex.Escape(_culture.TextInfo.ListSeparator) + @"|(?=[a-zA-Z])|$)"; }
            public string OuterBracket { get { return _OuterBracket; } }
            public void AddRegex(string segType,Regex reg)
            {
                // Dictionary.Add throws ArgumentException if the segment type is already
                // registered.
                _AllRegexs.Add(segType, reg);
            }
            public bool TryGetRegex(string  segType, out Regex reg)
            {
                return _AllRegexs.TryGetValue(segType, out reg);
            }
        }
    }
}
