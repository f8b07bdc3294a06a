/*
 * Flattens a layer's item tree into one depth-first, pre-order sequence. Each top-level item is
 * followed, recursively, by everything inside any ICompositeDiagramItem it holds. Items are
 * produced lazily as the sequence is enumerated.
 */
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Base
{
    public static class IDiagramLayerExtensions
    {
        public static IEnumerable<IDiagramItem> EnumerateItems(this IDiagramLayer layer)
        {
            foreach (var item in layer.Items)
            {
                foreach (var i in EnumerateLayerItems(item))
                {
                    yield return i;
                }
            }
        }

        private static IEnumerable<IDiagramItem> EnumerateLayerItems(IDiagramItem item)
        {
            // The parent is yielded before its children, e.g. a group G holding A and B yields G,
            // A, B.
            yield return item;
            if (!(item is ICompositeDiagramItem composite))
            {
                yield break;
            }
            foreach (var child in composite)
            {
                foreach (var i in EnumerateLayerItems(child))
                {
                    yield return i;
                }
            }
        }
    }
}
