/*
 * Point helpers for rotating about a pivot, offsetting by a delta or a SizeF, and scaling about
 * the origin. Each returns a new PointF and leaves the input alone.
 */
using TalbeRia.Core.Media;
using System.Drawing;

namespace TalbeRia.Core
{
    public static class PointExtentions
    {
        /// <summary>
        /// Builds a fresh identity matrix, applies RotateAt about the pivot, and transforms the
        /// point. The angle is passed to RotateAt unchanged.
        /// </summary>
        public static PointF Rotate(this PointF point, PointF pivot, float angle)
        {            
            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, pivot.X, pivot.Y);

            return matrix.Transform(point);            
        }
               
        public static PointF Add(this PointF point1, float deltaX, float deltaY)
        {
            return new PointF(point1.X + deltaX, point1.Y + deltaY);
        }

        public static PointF Add(this PointF point, SizeF ammount)
        {
            return new PointF(point.X + ammount.Width, point.Y + ammount.Height);
        }

        public static PointF Substract(this PointF point, SizeF ammount)
        {
            return new PointF(point.X - ammount.Width, point.Y - ammount.Height);
        }

        public static PointF Substract(this PointF point, float deltaX, float deltaY)
        {
            return new PointF(point.X - deltaX, point.Y - deltaY);
        }

        /// <summary>
        /// Scales about the origin rather than any pivot. For example, (10,5) with zoom 2 becomes
        /// (20,10).
        /// </summary>
        public static PointF Zoom(this PointF point, float zoom)
        {
            return new PointF(point.X * zoom, point.Y * zoom);
        }
    }
}
