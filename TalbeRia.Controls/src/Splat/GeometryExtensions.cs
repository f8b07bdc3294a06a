/*
 * Converts the core media geometry model into frozen WPF geometries. ToNative tests for rectangle,
 * ellipse and line in turn and falls back to a path geometry. Each path figure keeps its start
 * point and its closed and filled flags. Its segments are translated lazily by WrapAsSegment.
 * Input of any other type, or null, yields null.
 */
using System.Collections.Generic;
using System.Linq;
using Nm = TalbeRia.Core.Media;
using Wm = System.Windows.Media;

namespace Splat
{
    public static class GeometryExtensions
    {
        public static Wm.Geometry ToNative(this Nm.Geometry geometry)
        {
            Wm.Geometry result = null;
            if (geometry is Nm.RectangleGeometry)
            {
                var rg = geometry as Nm.RectangleGeometry;
                result = new Wm.RectangleGeometry(rg.Rect.ToNative(), rg.RadiusX, rg.RadiusY);
            }
            else if (geometry is Nm.EllipseGeometry)
            {
                var eg = geometry as Nm.EllipseGeometry;
                result = new Wm.EllipseGeometry(eg.Center.ToNative(), eg.RadiusX, eg.RadiusY);
            }
            else if (geometry is Nm.LineGeometry)
            {
                var lg = geometry as Nm.LineGeometry;
                result = new Wm.LineGeometry(lg.StartPoint.ToNative(), lg.EndPoint.ToNative());
            }
            else
            {
                var pg = geometry as Nm.PathGeometry;
                // A null geometry fails every type test above and also ends up here, returning
                // null.
                if (pg == null)
                    return null;
                result = new Wm.PathGeometry(pg.Figures.Select(c => new Wm.PathFigure(c.StartPoint.ToNative(), c.Segments.WrapAsSegment(), c.IsClosed) { IsFilled = c.IsFilled }));
            }
            // Freezing makes the geometry read-only, so it can be shared and used from other
            // threads.
            result.Freeze();
            return result;
        }
        /// <summary>
        /// Maps line and Bezier segments together with their stroke flag. Any other segment type is
        /// skipped, so the figure silently loses that piece.
        /// </summary>
        private static IEnumerable<Wm.PathSegment> WrapAsSegment(this IEnumerable<Nm.PathSegment> segments)
        {
            foreach (var c in segments)
            {
                if (c is Nm.LineSegment)
                {
                    var lp = c as Nm.LineSegment;
                    yield return new Wm.LineSegment(lp.Point.ToNative(), lp.IsStroked);
                }
                if (c is Nm.BezierSegment)
                {
                    var bp = c as Nm.BezierSegment;
                    yield return new Wm.BezierSegment(
                        bp.Point1.ToNative(),
                        bp.Point2.ToNative(),
                        bp.Point3.ToNative(),
                        bp.IsStroked);
                }
            }
        }
    }
}
