/*
 * Hit test for one item: a point is inside when the item's Bounds rectangle contains it, with the
 * right and bottom edges excluded.
 */
using System;
using System.Linq;
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core
{
    public static class IDiagramItemExtensions
    {
        public static bool ContainsPoint(this IDiagramItem item, PointF point)
        {
            return item.Bounds.Contains(point);
        }
    }
}
