/*
 * Immutable snapshot of a diagram item's bounds, position, size, rotation angle and optional child
 * snapshots, which can be replayed onto the item. Apply hands the snapshot to the item's
 * ApplyState, and the item decides how to restore itself from it.
 */
using System.Drawing;

namespace TalbeRia.Core.Diagrams.Base
{
    public class DiagramItemState
    {
        /// <summary>
        /// Leaf form of the snapshot: Children is left null.
        /// </summary>
        public DiagramItemState(IDiagramItem item, RectangleF bounds, PointF position, SizeF size, float angle) : this(item, bounds, position, size, angle, null)
        {
        }

        public DiagramItemState(IDiagramItem item, RectangleF bounds, PointF position, SizeF size, float angle, DiagramItemState[] children)
        {
            Item = item;
            Bounds = bounds;
            Position = position;
            Size = size;
            Angle = angle;
            Children = children;
        }

        public IDiagramItem Item { get; }

        public RectangleF Bounds { get; }

        public PointF Position { get; }

        public SizeF Size { get; }

        public float Angle { get; }

        public DiagramItemState[] Children { get; }

        public void Apply()
        {
            // A snapshot without an item does nothing on Apply.
            if (Item == null)
            {
                return;
            }
            Item.ApplyState(this);
        }
    }
}
