/*
 * Immutable snapping settings: whether to snap to other items, whether to snap to the surface, and
 * the snap distance. Instances are compared by value, and ==, != and Equals all give the same
 * answer.
 */
using System.Drawing;

namespace TalbeRia.Core.Diagrams.Snapping
{
    public sealed class SnappingOptions
    {
        public SnappingOptions(bool snapToItems, bool snapToSurface, SizeF snapDistance)
        {
            _snapToItems   = snapToItems;
            _snapToSurface = snapToSurface;
            _snapDistance  = snapDistance;
        }

        public bool SnapToItems
        {
            get { return _snapToItems; }
        }

        public bool SnapToSurface
        {
            get { return _snapToSurface; }
        }

        public SizeF SnapDistance
        {
            get { return _snapDistance; }
        }

        public static bool operator ==(SnappingOptions a, SnappingOptions b)
        {
            // The same reference, including two nulls, counts as equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // Casting to object tests for null without calling this operator again.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Width and height are compared as exact float values, with no tolerance.
            return (a._snapToItems   == b._snapToItems) &&
                   (a._snapToSurface == b._snapToSurface) &&
                   (a._snapDistance.Width  == b._snapDistance.Width) &&
                   (a._snapDistance.Height == b._snapDistance.Height);
        }

        public static bool operator !=(SnappingOptions a, SnappingOptions b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // An object that is not SnappingOptions becomes null here, so it compares unequal to
            // this non-null instance.
            return this == (obj as SnappingOptions);
        }

        public override int GetHashCode()
        {
            // The XOR uses the same fields as ==, so equal options give equal hashes. Two true
            // flags cancel out, though (1 ^ 1 = 0), so both flags true hash the same as both false
            // when the distances match.
            return _snapToItems.GetHashCode() ^ _snapToSurface.GetHashCode() ^ _snapDistance.GetHashCode();
        }

        private bool _snapToItems;

        private bool _snapToSurface;

        private SizeF _snapDistance;
    }
}
