/*
 * Holds the outcome of one snap attempt: the original bounds, the offset to apply and the guide
 * lines to draw. The private constructor means instances come only from SuccessfulSnap and
 * UnsuccessfulSnap.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TalbeRia.Core.Diagrams.Snapping
{
    public class DiagramItemSnap
    {
        private DiagramItemSnap()
        {
        }

        public static DiagramItemSnap SuccessfulSnap(RectangleF bounds, float deltaX, float deltaY, IReadOnlyCollection<SnappingLine> snappingLines)
        {
            // NaN or infinite deltas become 0 on their axis, e.g. deltaX NaN and deltaY 3 give a
            // SnapVector of (0, 3).
            SizeF size = new SizeF(FloatUtils.IsNanOrInfinity(deltaX) ? 0 : deltaX, FloatUtils.IsNanOrInfinity(deltaY) ? 0 : deltaY);
            return new DiagramItemSnap
            {
                Bounds = bounds,
                SnapVector = size,
                SnappingLines = snappingLines,
                IsSuccessful = true
            };
        }

        public static DiagramItemSnap UnsuccessfulSnap(RectangleF bounds)
        {
            // SnapVector keeps its default of zero and the line collection is empty, never null.
            return new DiagramItemSnap
            {
                Bounds = bounds,
                SnappingLines = new SnappingLine[0],
                IsSuccessful = false
            };
        }

        private RectangleF Bounds
        {
            get;
            set;
        }

        public IReadOnlyCollection<SnappingLine> SnappingLines
        {
            get;
            private set;
        }


        public bool IsSuccessful
        {
            get;
            private set;
        }

        public SizeF SnapVector
        {
            get;
            private set;
        }

        /// <summary>
        /// A failed snap returns the original bounds; otherwise the size is kept and only the
        /// location is combined with SnapVector through Add.
        /// </summary>
        public RectangleF SnapBounds()
        {
            if(!IsSuccessful)
            {
                return Bounds;
            }
            return new RectangleF(Bounds.Location.Add(SnapVector), Bounds.Size);
        }
    }
}
