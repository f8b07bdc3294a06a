/*
 * Checks that every Geometry kind survives a round trip through its invariant-culture text, that
 * SnappingEngine pulls moved bounds onto nearby edges, and that MakeVisible scrolls the viewport
 * so the item can be hit-tested.
 */
using System.Drawing;
using System.Globalization;
using System.Linq;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Snapping;
using TalbeRia.Core.Media;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Core
{
    public class ShapeTests
    {
        /// <summary>
        /// Writes the geometry as invariant-culture text and parses it back; Assert.IsType fails
        /// the test if parsing yields a different geometry kind.
        /// </summary>
        static T RoundTrip<T>(T geometry) where T : Geometry
        {
            var text = geometry.ToString(CultureInfo.InvariantCulture);
            return Assert.IsType<T>(Geometry.CreateGeometryFromString(text, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EveryShapeKindReadsBackWhatItWrites()
        {
            var ellipse = RoundTrip(new EllipseGeometry(new PointF(5, 6), 5, 2.5f));
            Assert.Equal((new PointF(5, 6), 5f, 2.5f), (ellipse.Center, ellipse.RadiusX, ellipse.RadiusY));

            var line = RoundTrip(new LineGeometry(new PointF(1, 2), new PointF(30.5f, 4)));
            Assert.Equal((new PointF(1, 2), new PointF(30.5f, 4)), (line.StartPoint, line.EndPoint));

            var rectangle = RoundTrip(new RectangleGeometry(new RectangleF(1, 2, 30, 40)) { RadiusX = 3, RadiusY = 4 });
            Assert.Equal((new RectangleF(1, 2, 30, 40), 3f, 4f), (rectangle.Rect, rectangle.RadiusX, rectangle.RadiusY));

            var arrow = new PathFigure { StartPoint = new PointF(0, 5), IsClosed = true };
            arrow.Segments.Add(new LineSegment(new PointF(10, 5), true));
            arrow.Segments.Add(new LineSegment(new PointF(10, 0), true));
            arrow.Segments.Add(new BezierSegment(new PointF(12, 1), new PointF(14.5f, 3), new PointF(15, 5), true));
            var tail = new PathFigure { StartPoint = new PointF(20, 20) };
            tail.Segments.Add(new LineSegment(new PointF(25, 20), true));
            var path = new PathGeometry();
            path.Figures.Add(arrow);
            path.Figures.Add(tail);

            var back = RoundTrip(path);
            // Paths are compared by their written text, then spot-checked for their closed flags
            // and one Bezier control point.
            Assert.Equal(path.ToString(CultureInfo.InvariantCulture), back.ToString(CultureInfo.InvariantCulture));
            Assert.Equal(new[] { true, false }, back.Figures.Select(f => f.IsClosed));
            Assert.Equal(new PointF(14.5f, 3), ((BezierSegment)back.Figures[0].Segments[2]).Point2);
        }

        [Fact]
        public void MovedBoundsSnapToTheNearestEdgesWithinReach()
        {
            var engine = new SnappingEngine();
            var others = new[] { new RectangleF(0, 0, 50, 20), new RectangleF(100, 100, 10, 10) };

            // The moved box's left edge 53 is 3 from the first rectangle's right edge 50, and its
            // top 22 is 2 from that rectangle's bottom 20. Both edges snap, giving (50,20) and one
            // snapping line per axis.
            var snap = engine.SnapItemBounds(new RectangleF(53, 22, 10, 10), others);
            Assert.True(snap.IsSuccessful);
            Assert.Equal(new RectangleF(50, 20, 10, 10), snap.SnapBounds());
            Assert.Equal(2, snap.SnappingLines.Count);

            // At (70,50) the box is 20 and 30 away from those edges and far from the second
            // rectangle, so nothing snaps.
            Assert.False(engine.SnapItemBounds(new RectangleF(70, 50, 10, 10), others).IsSuccessful);
            Assert.Equal(new PointF(20, 5), engine.SnapPoint(new PointF(17, 4)));
        }

        [Fact]
        public void MakingAnItemVisibleScrollsTheViewport()
        {
            var graph = NewGraph();
            graph.Viewport = new RectangleF(0, 0, 100, 100);
            graph.Zoom = 2;
            var item = Place(new TestGeometry(), 60, 10);
            graph.AddItem(item);

            graph.MakeVisible(item);
            Assert.Equal(new RectangleF(40, 0, 100, 100), graph.Viewport);
            // Hit testing at (65,15), inside the item's bounds, finds the item on the top layer.
            Assert.Same(item, graph.Layers.TopLayer.GetItemUnderMouse(new PointF(65, 15)));
        }
    }
}
