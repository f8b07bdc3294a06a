/*
 * An immutable pair of start and end points, set only in the constructor and formatted by ToString
 * as "[start] - [end]".
 */
using System;
using System.Drawing;

namespace TalbeRia.Core.Diagrams.Snapping
{
    public class SnappingLine
    {
        public SnappingLine(float startX, float startY, float endX, float endY)
        {
            Start = new PointF(startX, startY);
            End   = new PointF(endX, endY);
        }

        public PointF Start { get; private set; }

        public PointF End { get; private set; }

        public override string ToString()
        {
            return String.Format("[{0}] - [{1}]", Start, End);
        }
    }
}
