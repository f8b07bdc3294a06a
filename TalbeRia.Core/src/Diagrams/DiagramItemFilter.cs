/*
 * Builds filters over diagram items. TopLayer starts from the graph's top-layer logical items,
 * VisibleItems narrows them lazily, and Items runs the chain into a new array on each read.
 */
using TalbeRia.Core.Diagrams.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRia.Core.Diagrams
{
    public class DiagramItemFilter
    {
        private IEnumerable<IDiagramItem> _items;
        private IGraphController _graph;

        private DiagramItemFilter(IEnumerable<IDiagramItem> items, IGraphController graph)
        {
            _items = items;
            _graph = graph;
        }

        public IDiagramItem[] Items => _items.ToArray();

        public static DiagramItemFilter TopLayer(IGraphController graph) => new DiagramItemFilter(graph.Layers.TopLayer.LogicalItems, graph);

        public DiagramItemFilter VisibleItems()
        {
            var viewport = _graph.Viewport;
            // Viewport is read now, but Zoom is read inside the lambda, so the filter uses the
            // graph's zoom at the time Items enumerates.
            return new DiagramItemFilter(_items.Where(c => viewport.Contains(c.Bounds.Zoom(_graph.Zoom))), _graph);
        }
    }
}
