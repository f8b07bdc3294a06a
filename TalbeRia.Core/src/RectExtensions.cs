/*
 * RectangleF helpers for corners and centers, rotation about the center or a pivot, scaling,
 * rounding, and the union of a sequence of rectangles.
 */
using TalbeRia.Core.Media;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TalbeRia.Core
{
    public static class RectExtensions
    {
        public static PointF TopLeft(this RectangleF rect)
        {
            return rect.Location;
        }

        public static PointF TopRight(this RectangleF rect)
        {
            return new PointF(rect.Right, rect.Top);
        }

        public static PointF BottomLeft(this RectangleF rect)
        {
            return new PointF(rect.Left, rect.Bottom);
        }

        public static PointF BottomRight(this RectangleF rect)
        {
            return new PointF(rect.Right, rect.Bottom);
        }

        public static float CenterX(this RectangleF rect)
        {
            return rect.X + (rect.Width / 2f);
        }

        public static float CenterY(this RectangleF rect)
        {
            return rect.Y + (rect.Height / 2f);
        }

        public static PointF Center(this RectangleF rect)
        {
            return new PointF(rect.CenterX(), rect.CenterY());
        }

        /// <summary>
        /// Rotates about the rectangle's own center, so the center stays put.
        /// </summary>
        public static RectangleF Rotate(this RectangleF rect, float angle)
        {
            return rect.Rotate(angle, rect.Center());
        }
        
        public static RectangleF Rotate(this RectangleF rect, float angle, PointF pivot)
        {
            // A zero angle returns the input as is and skips the matrix work.
            if (angle == 0)
                return rect;

            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, pivot.X, pivot.Y);
            return matrix.Transform(rect);
        }

        /// <summary>
        /// Rotates about the center like Rotate. It returns the transformed corner points rather
        /// than a rectangle, so the tilted outline is kept.
        /// </summary>
        public static PointF[] RotateCorners(this RectangleF rect, float angle)
        {
            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, rect.CenterX(), rect.CenterY());
            return matrix.TransformCorners(rect);
        }

        /// <summary>
        /// Position and size are both scaled about the origin. For example, (10,10,20,5) at zoom 2
        /// becomes (20,20,40,10).
        /// </summary>
        public static RectangleF Zoom(this RectangleF rect, float zoom)
        {
            return new RectangleF(rect.X * zoom, rect.Y * zoom, rect.Width * zoom, rect.Height * zoom);
        }

        /// <summary>
        /// Each field is rounded on its own, with Math.Round's default to-even rule, so 2.5 rounds
        /// to 2. Because of this the edges can shift: X 0.4 and Width 0.4 round to 0 and 0, while
        /// the right edge at 0.8 would round to 1.
        /// </summary>
        public static RectangleF Round(this RectangleF rect)
        {
            return new RectangleF(
                (float)Math.Round(rect.X),
                (float)Math.Round(rect.Y),
                (float)Math.Round(rect.Width),
                (float)Math.Round(rect.Height));
        }

        /// <summary>
        /// An empty sequence gives RectangleF.Empty. Otherwise RectangleF.Union is folded over the
        /// items: (0,0,10,10) and (5,5,10,10) give (0,0,15,15). The sequence is enumerated more
        /// than once, by Any, First and Skip.
        /// </summary>
        public static RectangleF Union(this IEnumerable<RectangleF> rects)
        {
            if (!rects.Any())
                return RectangleF.Empty;

            var union = rects.First();
            foreach (var rect in rects.Skip(1))
            {
                union = RectangleF.Union(union, rect);
            }
                
            return union;
        }
    }
}
