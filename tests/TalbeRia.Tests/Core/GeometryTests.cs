/*
 * Checks Matrix's about-a-point operations: a 90° rotation about (1,0) undone by a -90° one, and a
 * 2× scale about (5,5) that maps a rectangle to the box around its moved corners.
 */
using System.Drawing;
using TalbeRia.Core.Media;
using Xunit;

namespace TalbeRia.Tests.Core
{
    public class GeometryTests
    {
        [Fact]
        public void RotatingAboutAPointAndBackReturnsThePoint()
        {
            var m = Matrix.Identity;
            // Turning (2,0) by 90° about (1,0) moves its offset (1,0) to (0,1), so it lands at
            // (1,1); the precision of 4 absorbs float rounding.
            m.RotateAt(90, 1, 0);
            var turned = m.Transform(new PointF(2, 0));
            Assert.Equal(1f, turned.X, 4);
            Assert.Equal(1f, turned.Y, 4);

            m.RotateAt(-90, 1, 0);
            var back = m.Transform(new PointF(2, 0));
            Assert.Equal(2f, back.X, 4);
            Assert.Equal(0f, back.Y, 4);
        }

        [Fact]
        public void TransformedRectangleIsTheBoundsOfItsCorners()
        {
            var m = Matrix.Identity;
            m.ScaleAt(2, 2, 5, 5);
            Assert.Equal(new RectangleF(-5, -5, 20, 20), m.Transform(new RectangleF(0, 0, 10, 10)));
        }
    }
}
