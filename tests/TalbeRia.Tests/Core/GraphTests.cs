/*
 * Drives the diagram graph through its services: adding and removing items, moves, rotation,
 * grouping, z-order, layers, selection and alignment. Most steps run through UndoRedoService, so
 * that each undo can be checked against the state before it. Place from TestFactories positions an
 * item, and the bounds checks show a default size of 10 by 10. Each test builds its own graph and
 * shares nothing with the others.
 */
using System.Drawing;
using System.Linq;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Services;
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

            // The PointF is where the item ends up: a moves from (0,0) to (20,30) and keeps its 10
            // by 10 size.
            var move = (IUndoableCommand)graph.ManipulationService.CreateMoveCommand(a, new PointF(20, 30), true, false);
            graph.UndoRedoService.Execute(move);
            Assert.Equal(new RectangleF(20, 30, 10, 10), a.Bounds);

            // Group has already taken effect when it returns, because the layer holds a single
            // item right after, so its command is recorded with Add rather than run with Execute.
            var group = graph.Group(new IDiagramItem[] { a, b });
            graph.UndoRedoService.Add(group);
            Assert.Single(layer.LogicalItems);
            var g = (IGroupDiagramItem)layer.LogicalItems.Single();
            // The group's bounds are the union of its members: a at (20,30,10,10) and b at
            // (50,0,10,10) span x 20 to 60 and y 0 to 40, which gives (20,0,40,40).
            Assert.Equal(new RectangleF(20, 0, 40, 40), g.Bounds);
            Assert.Same(layer, graph.LayerForItem(g));
            Assert.True(g.IsSelected);

            // The first Undo dissolves the group and puts a and b back in the layer in their
            // former z-order; the second Undo reverts the move.
            graph.UndoRedoService.Undo();
            Assert.Equal(new IDiagramItem[] { a, b }, layer.LogicalItems.OrderBy(c => c.ZIndex));
            Assert.Same(layer, graph.LayerForItem(a));
            graph.UndoRedoService.Undo();
            Assert.Equal(new RectangleF(0, 0, 10, 10), a.Bounds);

            // Redoing twice reapplies the move and then the same group g. Items counts the two
            // members while LogicalItems shows only the group, and EnumerateItems lists the
            // members.
            graph.UndoRedoService.Redo();
            graph.UndoRedoService.Redo();
            Assert.Equal(new RectangleF(20, 30, 10, 10), a.Bounds);
            Assert.Same(g, layer.LogicalItems.Single());
            Assert.Equal(2, layer.Items.Count);
            Assert.Equal(new IDiagramItem[] { a, b }, graph.EnumerateItems());

            // Ungroup takes effect at once and selects both freed items; the returned command's
            // Undo puts g back.
            var ungroup = graph.Ungroup(g);
            Assert.Equal(new IDiagramItem[] { a, b }, layer.LogicalItems.OrderBy(c => c.ZIndex));
            Assert.Equal(2, graph.SelectionService.Selection.Count);
            ungroup.Undo();
            Assert.Same(g, layer.LogicalItems.Single());
        }

        [Fact]
        public void UndoingAChainOfZOrderMovesRestoresTheOrder()
        {
            var graph = NewGraph();
            var items = new IDiagramItem[] { Place(new TestGeometry(), 0, 0), Place(new TestGeometry(), 20, 0), Place(new TestGeometry(), 40, 0) };
            foreach (var item in items)
                graph.AddItem(item);
            var layer = graph.Layers.TopLayer;

            // Each BringToTop runs when called and returns its undo command. The order goes 0,1,2,
            // then 0,2,1 after items[1], then 2,1,0 after items[0]. Undoing the chain must give
            // back 0,1,2.
            var toTop = new UndoableCommandsChain("To top", layer.BringToTop(items[1]), layer.BringToTop(items[0]));
            Assert.Equal(new[] { items[2], items[1], items[0] }, layer.LogicalItems.OrderBy(c => c.ZIndex));
            toTop.Undo();
            Assert.Equal(items, layer.LogicalItems.OrderBy(c => c.ZIndex));
        }

        [Fact]
        public void GraphRefusesWhatItCannotHold()
        {
            var graph = NewGraph();
            var locked = Place(new TestGeometry(), 0, 0);
            ((IDiagramItem)locked).ToggleLock(true);
            graph.AddItem(locked);

            // The locked item is still added, but Select refuses it, so the selection stays empty.
            graph.SelectionService.Select(locked);
            Assert.Empty(graph.SelectionService.Selection);
            // RemoveItem returns false for an item the graph never held, Group throws on a null
            // member, Ungroup throws for a group outside the graph, and RegisterField refuses a
            // second field with the same name.
            Assert.False(graph.RemoveItem(new TestGeometry()));
            Assert.Throws<System.ArgumentNullException>(() => graph.Group(new IDiagramItem[] { locked, null }));
            Assert.Throws<System.InvalidOperationException>(() => graph.Ungroup(new TestGroup(null)));
            Assert.True(graph.RegisterField(new Field("F")));
            Assert.False(graph.RegisterField(new Field("F")));
        }

        [Fact]
        public void SelectingAnotherItemReplacesTheSelection()
        {
            var graph = NewGraph();
            var a = Place(new TestGeometry(), 0, 0);
            var b = Place(new TestGeometry(), 50, 0);
            graph.AddItem(a);
            graph.AddItem(b);

            graph.SelectionService.Select(a);
            // A second Select replaces the selection rather than extending it: a loses IsSelected
            // and the selection's bounds are b's alone.
            graph.SelectionService.Select(b);

            Assert.Same(b, graph.SelectionService.Selection.Single());
            Assert.False(a.IsSelected);
            Assert.True(b.IsSelected);
            Assert.Equal(b.Bounds, graph.SelectionService.Selection.Bounds);

            // Removing a selected item also takes it out of the selection.
            graph.RemoveItem(b);
            Assert.Empty(graph.SelectionService.Selection);
            Assert.Same(a, graph.Layers.TopLayer.Items.Single());
        }

        [Fact]
        public void TheSelectionFollowsTheItemsAnUndoGivesItBack()
        {
            var graph = NewGraph();
            var a = Place(new TestGeometry(), 0, 0);
            var b = Place(new TestGeometry(), 50, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            // The same Selection object is read throughout the test, so these checks show that it
            // is updated in place.
            var selection = graph.SelectionService.Selection;

            graph.SelectionService.Select(a);
            // The move is built for the selection rather than for a. After b is selected, undoing
            // the move must put a back into that selection. Its bounds must then follow a's later
            // moves: Place to (70,20) gives (70,20,10,10).
            graph.UndoRedoService.Execute((IUndoableCommand)graph.ManipulationService.CreateMoveCommand(selection, new PointF(20, 30), true, false));
            graph.SelectionService.Select(b);
            graph.UndoRedoService.Undo();
            Assert.Same(a, selection.Single());
            Place(a, 70, 20);
            Assert.Equal(new RectangleF(70, 20, 10, 10), selection.Bounds);
        }

        [Fact]
        public void RotatingAGroupTwiceThenUndoingRestoresTheFirstAngle()
        {
            var graph = NewGraph();
            var a = Place(new TestGeometry(), 0, 0);
            var b = Place(new TestGeometry(), 20, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            graph.Group(new IDiagramItem[] { a, b });
            var group = (IGroupDiagramItem)graph.Layers.TopLayer.LogicalItems.Single();

            var undo = graph.UndoRedoService;
            // The angles act as targets, not increments: rotating to 30 and then 60 and undoing
            // once leaves 30, and a later 90 gives a 90. The group's rotation reaches its members,
            // so a reads the same angle.
            undo.Execute((IUndoableCommand)graph.ManipulationService.CreateRotateCommand(group, 30, true));
            undo.Execute((IUndoableCommand)graph.ManipulationService.CreateRotateCommand(group, 60, true));
            undo.Undo();

            Assert.Equal(30f, group.RotationAngle);
            Assert.Equal(30f, a.RotationAngle);
            undo.Execute((IUndoableCommand)graph.ManipulationService.CreateRotateCommand(group, 90, true));
            Assert.Equal(90f, a.RotationAngle);
        }

        [Fact]
        public void ZOrderAndLayersKeepTheirOrder()
        {
            var graph = NewGraph();
            var items = Enumerable.Range(0, 3).Select(i => Place(new TestGeometry(), i * 20, 0)).ToArray();
            foreach (var item in items)
                graph.AddItem(item);
            var layer = graph.Layers.TopLayer;

            var command = layer.BringToTop(items[0]);
            // Bringing items[0] to the top gives it the highest index 2 and shifts the others
            // down, so the indexes read 2, 0, 1. CanBringUp is then false for the top item.
            Assert.Equal(new[] { 2, 0, 1 }, items.Select(c => c.ZIndex));
            Assert.False(layer.CanBringUp(items[0]));
            command.Undo();
            Assert.Equal(new[] { 0, 1, 2 }, items.Select(c => c.ZIndex));

            // Removing the middle item closes the gap, leaving the indexes 0 and 1.
            graph.RemoveItem(items[1]);
            Assert.Equal(new[] { 0, 1 }, new[] { items[0].ZIndex, items[2].ZIndex });

            // The new layer gets ID 1 and becomes TopLayer. Disabling it makes TopLayer fall back
            // to layer 0. A layer added later with ID -1 is listed first, so Layers reads in ID
            // order.
            var top = graph.AddNewLayer();
            Assert.Equal(new[] { 0, 1 }, graph.Layers.Select(c => c.ID));
            Assert.Same(top, graph.Layers.TopLayer);
            top.IsEnabled = false;
            Assert.Same(layer, graph.Layers.TopLayer);
            graph.AddLayer(new TalbeRia.Core.Diagrams.Items.DiagramLayer(-1));
            Assert.Equal(new[] { -1, 0, 1 }, graph.Layers.Select(c => c.ID));
        }

        [Fact]
        public void AligningItemsToTheSelectionIsOneUndoStep()
        {
            var graph = NewGraph();
            var a = Place(new TestGeometry(), 0, 0);
            var b = Place(new TestGeometry(), 40, 20, 20, 20);
            graph.AddItem(a);
            graph.AddItem(b);
            graph.SelectionService.SelectMany(new IDiagramItem[] { a, b });

            // The selection spans x 0 to 60, because b is 20 wide at x 40. Right alignment
            // therefore moves a, which is 10 wide, to x 50 and leaves b at 40. A single Undo
            // restores both.
            graph.UndoRedoService.Execute(graph.ManipulationService.CreateAlignCommand(new IDiagramItem[] { a, b }, ItemAlignment.HorizontalRight, ItemAlignmentTo.Selection));
            Assert.Equal(new[] { 50f, 40f }, new[] { a.Bounds.X, b.Bounds.X });
            graph.UndoRedoService.Undo();
            Assert.Equal(new[] { 0f, 40f }, new[] { a.Bounds.X, b.Bounds.X });
        }

        [Fact]
        public void SelectionShowsTheValueItsItemsShare()
        {
            var graph = NewGraph();
            // a is bold and b is not, while both use Arial; the selection reports a shared value
            // and null where the items differ.
            var a = Place(new TestText { FontFamily = "Arial", IsBold = true }, 0, 0);
            var b = Place(new TestText { FontFamily = "Arial" }, 20, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            graph.SelectionService.SelectMany(new IDiagramItem[] { a, b });
            var selection = graph.SelectionService.Selection;

            Assert.Contains("FontFamily", selection.AvailableProperties);
            Assert.Equal("Arial", selection.GetPropertyValue("FontFamily"));
            Assert.Null(selection.GetPropertyValue("IsBold"));
            // The selection's bounds are the union of a (0 to 10) and b (20 to 30), both 10 high,
            // which gives (0,0,30,10).
            Assert.Equal(new RectangleF(0, 0, 30, 10), selection.Bounds);

            // Cleared and selected again, an item's change reaches the selection once.
            graph.SelectionService.ClearSelection();
            // After clearing and selecting again, one FontFamily change on a must raise exactly
            // one selection notification, so no handler is left over from the first selection.
            graph.SelectionService.SelectMany(new IDiagramItem[] { a, b });
            var changes = 0;
            selection.PropertyChanged += (s, e) => changes += e.PropertyName == "FontFamily" ? 1 : 0;
            a.FontFamily = "Georgia";
            Assert.Equal(1, changes);
        }
    }
}
