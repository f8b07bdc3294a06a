/*
 * Converts a System.Drawing float rectangle to a WPF rect, replacing infinite components with
 * zero.
 */
using System.Drawing;
using SwRect = System.Windows.Rect;
using SyRect = System.Windows.Rect;
using SwPoint = System.Windows.Point;
using SwSize = System.Windows.Size;

namespace Splat
{
    public static class RectangleExtensions
    {
        public static SwRect ToNativeSave(this RectangleF rect)
        {
            // For example, X = +∞, Y = 5, Width = 10, Height = -∞ becomes (0, 5, 10, 0). NaN
            // values pass through unchanged.
            return new SwRect(
                float.IsInfinity(rect.X) ? 0f : rect.X,
                float.IsInfinity(rect.Y) ? 0f : rect.Y,
                float.IsInfinity(rect.Width) ? 0f : rect.Width,
                float.IsInfinity(rect.Height) ? 0f : rect.Height);
        }

    }
}
