using System.Drawing;
using System.Linq;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Core
{
    public class GraphTests
    {
        [Fact]
        public void AddMoveAndGroupItemsThenUndoAndRedo()
        {
            var graph = NewGraph();
            var a = Place(new TestGeometry(), 0, 0);
            var b = Place(new TestText(), 50, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            var layer = graph.Layers.TopLayer;
            Assert.Equal(new IDiagramItem[] { a, b }, layer.LogicalItems);

            var move = (IUndoableCommand)graph.ManipulationService.CreateMoveCommand(a, new PointF(20, 30), true, false);
            graph.UndoRedoService.Execute(move);
            Assert.Equal(new RectangleF(20, 30, 10, 10), a.Bounds);

            var group = graph.Group(new IDiagramItem[] { a, b });
            graph.UndoRedoService.Add(group);
            Assert.Single(layer.LogicalItems);
            var g = (IGroupDiagramItem)layer.LogicalItems.Single();
            Assert.Equal(new RectangleF(20, 0, 40, 40), g.Bounds);
            Assert.Same(layer, graph.LayerForItem(g));
            Assert.True(g.IsSelected);

            graph.UndoRedoService.Undo();
            Assert.Equal(new IDiagramItem[] { a, b }, layer.LogicalItems.OrderBy(c => c.ZIndex));
            Assert.Same(layer, graph.LayerForItem(a));
            graph.UndoRedoService.Undo();
            Assert.Equal(new RectangleF(0, 0, 10, 10), a.Bounds);

            graph.UndoRedoService.Redo();
            graph.UndoRedoService.Redo();
            Assert.Equal(new RectangleF(20, 30, 10, 10), a.Bounds);
            Assert.Same(g, layer.LogicalItems.Single());
            Assert.Equal(2, layer.Items.Count);
        }
    }
}
