/*
 * Computes how far a moving rectangle must shift to line up its edges with nearby static
 * rectangles, builds guide lines for those matches, and rounds points to a grid. SnapItemBounds
 * asks GetVerticalMatching and GetHorizontalMatching for the nearest edge offset against each
 * static rectangle. On each axis it keeps the smallest offset within SnapDistance, together with
 * every edge point that shares it. It then groups those points into lines by coordinate and
 * stretches each line across the shifted moving rectangle and its static partners. X and Y are
 * handled independently, so one axis may snap while the other moves by 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;

namespace TalbeRia.Core.Diagrams.Snapping
{
    public class SnappingEngine
    {
        public SnappingEngine()
        {
            // Width is the X threshold and X grid step, Height the Y threshold and Y grid step.
            SnapDistance = new SizeF(10, 5);
        }

        public SizeF SnapDistance
        {
            get;
            set;
        }

        public DiagramItemSnap SnapItemBounds(RectangleF itemBounds, IEnumerable<RectangleF> staticItemBounds)
        {
            // A null list fails at once; an empty list also fails further down because no minimum
            // is ever set.
            if(staticItemBounds == null)
            {
                return DiagramItemSnap.UnsuccessfulSnap(itemBounds);
            }

            // A null minimum means no static rectangle came within range on that axis.
            Single? minDeltaX = null;
            Single? minDeltaY = null;
            List<VerticalSnappingPoint> verticalMatchingPoints = new List<VerticalSnappingPoint>();
            List<HorizontalSnappingPoint> horizontalMatchingPoints = new List<HorizontalSnappingPoint>();
            foreach(RectangleF b in staticItemBounds)
            {
                MatchingInfo verticalMatch = GetVerticalMatching(itemBounds, b);
                Single absDeltaX = Math.Abs(verticalMatch.Delta);
                // The test is strict, so an offset exactly equal to SnapDistance.Width does not
                // snap.
                if(absDeltaX < SnapDistance.Width)
                {
                    // A strictly smaller absolute offset replaces the minimum and drops the points
                    // gathered for the old one. Example: offsets 4 then -2 leave minDeltaX at -2
                    // with only the second rectangle's points.
                    if((absDeltaX < Math.Abs(minDeltaX ?? Single.MaxValue)) || (minDeltaX == null))
                    {
                        minDeltaX = verticalMatch.Delta;
                        verticalMatchingPoints.Clear();
                    }
                    // Points are kept for any offset close to the current minimum, so several
                    // static items aligned at the same offset all contribute. An offset of equal
                    // size but opposite sign, such as -3 after 3, is neither smaller nor close and
                    // adds nothing.
                    if(verticalMatch.Delta.AreClose(minDeltaX ?? 0))
                    {
                        foreach(Single point in verticalMatch.MatchingPoints)
                        {
                            // The static edge coordinate is stored with both rectangles so the
                            // later grouping can measure the line's extent.
                            VerticalSnappingPoint verticalPoint = new VerticalSnappingPoint(point, itemBounds, b);
                            verticalMatchingPoints.Add(verticalPoint);
                        }
                    }
                }
                MatchingInfo horizontalMatch = GetHorizontalMatching(itemBounds, b);
                Single absDeltaY = Math.Abs(horizontalMatch.Delta);
                if(absDeltaY < SnapDistance.Height)
                {
                    if((absDeltaY < Math.Abs(minDeltaY ?? Single.MaxValue)) || (minDeltaY == null))
                    {
                        minDeltaY = horizontalMatch.Delta;
                        horizontalMatchingPoints.Clear();
                    }
                    if(horizontalMatch.Delta.AreClose(minDeltaY ?? 0))
                    {
                        foreach(Single point in horizontalMatch.MatchingPoints)
                        {
                            HorizontalSnappingPoint horizontalPoint = new HorizontalSnappingPoint(point, itemBounds, b);
                            horizontalMatchingPoints.Add(horizontalPoint);
                        }
                    }
                }
            }

            if(!minDeltaX.HasValue && !minDeltaY.HasValue)
            {
                // Nothing was within range on either axis.
                return DiagramItemSnap.UnsuccessfulSnap(itemBounds);
            }
            // An axis with no match moves by 0.
            Single xSnapVectorX = minDeltaX ?? (Single)0.0;
            Single ySnapVectorY = minDeltaY ?? (Single)0.0;
            List<SnappingLine> lines = new List<SnappingLine>();
            // Lines are built only after both final offsets are known, so ApplySnap can place them
            // against the snapped position.
            List<VerticalSnappingLine> verticalLines = GroupVerticalMatches(verticalMatchingPoints);
            lines.AddRange(verticalLines.Select(line => line.ApplySnap(xSnapVectorX, ySnapVectorY)));
            List<HorizontalSnappingLine> horizontalLines = GroupHorizontalMatches(horizontalMatchingPoints);
            lines.AddRange(horizontalLines.Select(line => line.ApplySnap(xSnapVectorX, ySnapVectorY)));
            return DiagramItemSnap.SuccessfulSnap(itemBounds, xSnapVectorX, ySnapVectorY, lines);
        }

        public PointF SnapPoint(PointF point)
        {
            // Rounds to the nearest grid step, with an exact half going down. Example with Width
            // 10: X 17 gives remainder 7, which is over 5, so it becomes 20; X 15 gives remainder
            // 5 and becomes 10.
            Single deltaX = point.X % SnapDistance.Width;
            Single deltaY = point.Y % SnapDistance.Height;
            Single snappedX = point.X - deltaX + ((deltaX > (SnapDistance.Width / 2)) ? SnapDistance.Width : 0);
            Single snappedY = point.Y - deltaY + ((deltaY > (SnapDistance.Height / 2)) ? SnapDistance.Height : 0);
            return new PointF(snappedX, snappedY);
        }

        /// <summary>
        /// Measures the static left edge against the moving left and right edges, and the static
        /// right edge likewise, then returns the nearest one as the amount to add to the moving X.
        /// Example: static 100..150, moving 97..127. The left candidates are 3 and -27, so 3; the
        /// right candidates are 53 and 23, so 23. The method returns Delta 3 at point 100.
        /// </summary>
        protected virtual MatchingInfo GetVerticalMatching(RectangleF boundsToSnap, RectangleF staticBounds)
        {
            MatchingInfo info = new MatchingInfo(Single.NaN);
            Single leftDeltaX = staticBounds.Left - boundsToSnap.Left;
            Single leftRightDeltaX = staticBounds.Left - boundsToSnap.Right;
            Single rightLeftDeltaX = staticBounds.Right - boundsToSnap.Left;
            Single rightDeltaX = staticBounds.Right - boundsToSnap.Right;
            Single minLeftDeltaX = Math.Abs(leftDeltaX) < Math.Abs(leftRightDeltaX) ? leftDeltaX : leftRightDeltaX;
            Single minRightDeltaX = Math.Abs(rightLeftDeltaX) < Math.Abs(rightDeltaX) ? rightLeftDeltaX : rightDeltaX;
            // Equal candidates occur, for example, with a zero-width static rectangle; then both
            // static edges are recorded as matching points.
            if(minLeftDeltaX == minRightDeltaX)
            {
                info.Delta = minLeftDeltaX;
                info.AddMatchingPoint(staticBounds.Left);
                info.AddMatchingPoint(staticBounds.Right);
            }
            else if(Math.Abs(minRightDeltaX) < Math.Abs(minLeftDeltaX))
            {
                info.Delta = minRightDeltaX;
                info.AddMatchingPoint(staticBounds.Right);
            }
            else
            {
                info.Delta = minLeftDeltaX;
                info.AddMatchingPoint(staticBounds.Left);
            }
            return info;
        }

        /// <summary>
        /// Same as GetVerticalMatching but on Top and Bottom, giving the offset to add to the
        /// moving Y.
        /// </summary>
        protected virtual MatchingInfo GetHorizontalMatching(RectangleF boundsToSnap, RectangleF staticBounds)
        {
            MatchingInfo info = new MatchingInfo(Single.NaN);
            Single upDeltaY = staticBounds.Top - boundsToSnap.Top;
            Single upDownDeltaY = staticBounds.Top - boundsToSnap.Bottom;
            Single downUpDeltaY = staticBounds.Bottom - boundsToSnap.Top;
            Single downDeltaY = staticBounds.Bottom - boundsToSnap.Bottom;
            Single minUpDeltaY = Math.Abs(upDeltaY) < Math.Abs(upDownDeltaY) ? upDeltaY : upDownDeltaY;
            Single minDownDeltaY = Math.Abs(downUpDeltaY) < Math.Abs(downDeltaY) ? downUpDeltaY : downDeltaY;
            // As in the vertical case, a tie records both the top and bottom static edges.
            if(minUpDeltaY == minDownDeltaY)
            {
                info.Delta = minUpDeltaY;
                info.AddMatchingPoint(staticBounds.Top);
                info.AddMatchingPoint(staticBounds.Bottom);
            }
            else if(Math.Abs(minDownDeltaY) < Math.Abs(minUpDeltaY))
            {
                info.Delta = minDownDeltaY;
                info.AddMatchingPoint(staticBounds.Bottom);
            }
            else
            {
                info.Delta = minUpDeltaY;
                info.AddMatchingPoint(staticBounds.Top);
            }
            return info;
        }

        /// <summary>
        /// Points whose X values are close share one line, positioned at the X of the first such
        /// point. Each new line gets a pair at once, so no returned line is empty.
        /// </summary>
        private static List<VerticalSnappingLine> GroupVerticalMatches(List<VerticalSnappingPoint> points)
        {
            List<VerticalSnappingLine> lines = new List<VerticalSnappingLine>();
            foreach(VerticalSnappingPoint point in points)
            {
                VerticalSnappingLine existingLine = lines.FirstOrDefault(line => line.X.AreClose(point.X));
                if(existingLine == null)
                {
                    existingLine = new VerticalSnappingLine(point.X);
                    lines.Add(existingLine);
                }
                existingLine.AddSnappedPair(point.DynamicBounds, point.StaticBounds);
            }

            return lines;
        }

        /// <summary>
        /// Horizontal counterpart of GroupVerticalMatches, merging points by close Y values.
        /// </summary>
        private static List<HorizontalSnappingLine> GroupHorizontalMatches(List<HorizontalSnappingPoint> points)
        {
            List<HorizontalSnappingLine> lines = new List<HorizontalSnappingLine>();
            foreach(HorizontalSnappingPoint point in points)
            {
                HorizontalSnappingLine existingLine = lines.FirstOrDefault(line => line.Y.AreClose(point.Y));
                if(existingLine == null)
                {
                    existingLine = new HorizontalSnappingLine(point.Y);
                    lines.Add(existingLine);
                }
                existingLine.AddSnappedPair(point.DynamicBounds, point.StaticBounds);
            }

            return lines;
        }

        /// <summary>
        /// Pairs a matched Y edge coordinate with the moving and static rectangles that produced
        /// it.
        /// </summary>
        private struct HorizontalSnappingPoint
        {
            public HorizontalSnappingPoint(Single y, RectangleF dynamicBounds, RectangleF staticBounds)
            {
                this = default(HorizontalSnappingPoint);
                Y = y;
                DynamicBounds = dynamicBounds;
                StaticBounds = staticBounds;
            }

            public Single Y
            {
                get;
                private set;
            }

            public RectangleF DynamicBounds
            {
                get;
                private set;
            }

            public RectangleF StaticBounds
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Pairs a matched X edge coordinate with the moving and static rectangles that produced
        /// it.
        /// </summary>
        private struct VerticalSnappingPoint
        {
            public VerticalSnappingPoint(Single x, RectangleF dynamicBounds, RectangleF staticBounds)
            {
                this = default(VerticalSnappingPoint);
                X = x;
                DynamicBounds = dynamicBounds;
                StaticBounds = staticBounds;
            }

            public Single X
            {
                get;
                private set;
            }

            public RectangleF DynamicBounds
            {
                get;
                private set;
            }

            public RectangleF StaticBounds
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Delta starts as NaN, but both matching methods overwrite it on every path before
        /// returning.
        /// </summary>
        protected class MatchingInfo
        {
            private readonly List<Single> _MatchingPoints;

            public MatchingInfo(Single delta)
            {
                Delta = delta;
                _MatchingPoints = new List<Single>();
            }

            public Single Delta
            {
                get;
                set;
            }

            public IEnumerable<Single> MatchingPoints
            {
                get
                {
                    return _MatchingPoints;
                }
            }

            public void AddMatchingPoint(Single matchingPoint)
            {
                _MatchingPoints.Add(matchingPoint);
            }
        }

        protected class HorizontalSnappingLine
        {
            /// <summary>
            /// Sets collapse the same rectangle reported through several points into one entry when
            /// the extent is computed.
            /// </summary>
            private readonly ISet<RectangleF> Dynamics;

            private readonly ISet<RectangleF> Statics;

            public HorizontalSnappingLine(Single y)
            {
                Y = y;
                Dynamics = new HashSet<RectangleF>();
                Statics = new HashSet<RectangleF>();
            }

            public Single Y
            {
                get;
            }

            public void AddSnappedPair(RectangleF dynamicBounds, RectangleF staticBounds)
            {
                Dynamics.Add(dynamicBounds);
                Statics.Add(staticBounds);
            }

            /// <summary>
            /// The line runs at height Y from the leftmost to the rightmost edge among the shifted
            /// moving rectangles and the unshifted static ones. Example: a moving rectangle 0..50
            /// with deltaX 3 becomes 3..53; with a static rectangle 60..100 the line spans 3..100.
            /// </summary>
            public SnappingLine ApplySnap(Single deltaX, Single deltaY)
            {
                // These start values let the first rectangle set both bounds; the sets are never
                // empty because a line is created only together with its first pair.
                Single minX = Single.MaxValue;
                Single maxX = Single.MinValue;
                // NaN or infinite deltas count as 0, the same rule SuccessfulSnap applies.
                deltaX = FloatUtils.IsNanOrInfinity(deltaX) ? 0 : deltaX;
                deltaY = FloatUtils.IsNanOrInfinity(deltaY) ? 0 : deltaY;
                foreach(RectangleF bounds in Dynamics)
                {
                    RectangleF alignedBounds = new RectangleF(bounds.Left + deltaX, bounds.Top + deltaY, bounds.Width, bounds.Height);
                    minX = Math.Min(alignedBounds.Left, minX);
                    maxX = Math.Max(alignedBounds.Right, maxX);
                }
                foreach(RectangleF bounds in Statics)
                {
                    minX = Math.Min(bounds.Left, minX);
                    maxX = Math.Max(bounds.Right, maxX);
                }
                return new SnappingLine(minX, Y, maxX, Y);
            }
        }

        /// <summary>
        /// Vertical counterpart of HorizontalSnappingLine, a guide line at a fixed X.
        /// </summary>
        protected class VerticalSnappingLine
        {
            private readonly ISet<RectangleF> Dynamics;

            private readonly ISet<RectangleF> Statics;

            public VerticalSnappingLine(Single x)
            {
                X = x;
                Dynamics = new HashSet<RectangleF>();
                Statics = new HashSet<RectangleF>();
            }

            public Single X
            {
                get;
            }

            public void AddSnappedPair(RectangleF dynamicBounds, RectangleF staticBounds)
            {
                Dynamics.Add(dynamicBounds);
                Statics.Add(staticBounds);
            }

            /// <summary>
            /// The line runs at X from the topmost to the bottommost edge among the shifted moving
            /// rectangles and the static ones, mirroring HorizontalSnappingLine.ApplySnap.
            /// </summary>
            public SnappingLine ApplySnap(Single deltaX, Single deltaY)
            {
                Single minY = Single.MaxValue;
                Single maxY = Single.MinValue;

                deltaX = FloatUtils.IsNanOrInfinity(deltaX) ? 0 : deltaX;
                deltaY = FloatUtils.IsNanOrInfinity(deltaY) ? 0 : deltaY;
                foreach(RectangleF bounds in Dynamics)
                {
                    RectangleF alignedBounds = new RectangleF(bounds.Left + deltaX, bounds.Top + deltaY, bounds.Width, bounds.Height);
                    minY = Math.Min(alignedBounds.Top, minY);
                    maxY = Math.Max(alignedBounds.Bottom, maxY);
                }
                foreach(RectangleF bounds in Statics)
                {
                    minY = Math.Min(bounds.Top, minY);
                    maxY = Math.Max(bounds.Bottom, maxY);
                }
                return new SnappingLine(X, minY, X, maxY);
            }
        }
    }
}
