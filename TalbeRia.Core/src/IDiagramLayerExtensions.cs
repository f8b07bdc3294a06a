/*
 * Finds the topmost unlocked item whose bounds contain a given point.
 */
using System.Linq;
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core
{
    public static class IDiagramLayerExtensions
    {
        public static IDiagramItem GetItemUnderMouse(this IDiagramLayer layer, PointF mousePosition)
        {
            // OrderBy is stable, so the ZIndex sort keeps the IsSelected order among equal ZIndex
            // values. LastOrDefault therefore returns the highest ZIndex hit, preferring a
            // selected item on ties, and null when nothing matches.
            return layer.LogicalItems.Where(c => !c.IsLocked && c.ContainsPoint(mousePosition)).OrderBy(c => c.IsSelected).OrderBy(c => c.ZIndex).LastOrDefault();
        }
    }
}
