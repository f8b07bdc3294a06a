/*
 * Builds commands that move, resize, rotate and align diagram items. Each factory asks the item
 * for a proposed state and passes that state through every subscribed listener's CoerceState. It
 * then wraps the result either in an undoable command that holds the old and new states, or in a
 * plain command that applies the new state. Move and resize are both expressed as a full bounds
 * update, and alignment builds one undoable move per item. Attach must come first, because the
 * scroll-into-view steps and alignment use the controller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Items;

using Splat;

namespace TalbeRia.Core.Diagrams.Services
{
    public class ManipulationService : IManipulationService
    {
        public ManipulationService()
        {
            // Because this is a set, subscribing the same listener twice registers it once, and
            // the order in which listeners run is unspecified.
            _listeners = new HashSet<IManipulationServiceListener>();
        }

        public void Attach(IGraphController controller)
        {
            _controller = controller;
        }

        public IDiagramItemCommand CreateUpdateBoundsCommand(IDiagramItem item, RectangleF bounds, bool undoable = false, bool makeVisible = true)
        {
            // This is the item's proposed state for the new bounds, and listeners can still adjust
            // it before any command carries it.
            var newState = item.UpdateBounds(bounds);

            // Each listener receives the previous listener's output, so all the coercions apply
            // one after another.
            foreach (var listener in _listeners)
            {
                newState = listener.CoerceState(newState);
            }

            if (undoable)
            {
                // The current state is captured here, and undo restores it.
                var oldState = item.SaveState();

                var savedCommand = new UndoableStateCommand(ManipulationService.UpdateBoundsCommandName,
                                                            item,
                                                            oldState,
                                                            newState);
                // With makeVisible, scrolling the item into view is chained after the state change
                // so it also runs as part of undo and redo. The chain undoes in reverse order, so
                // the first command scrolls on undo only, after the old state is back.
                return makeVisible
                    ? new UndoableCommandsChain(ManipulationService.UpdateBoundsCommandName, new UndoableDelegateCommand<IDiagramItem>(ManipulationService.UpdateBoundsCommandName, item, i => { }, i => _controller.MakeVisible(i)), savedCommand, new UndoableDelegateCommand(ManipulationService.UpdateBoundsCommandName, () => _controller.MakeVisible(item)))
                    : (IUndoableCommand)savedCommand;
            }

            // When executed, this plain command applies the coerced state, and no undo information
            // is kept.
            var command = new ApplyStateCommand(ManipulationService.UpdateBoundsCommandName, item, newState);
            // With makeVisible, a second command in the chain scrolls the item into view after the
            // state has been applied.
            return makeVisible
                   ? new DiagramItemCommandChain(command, new DelegateDiagramItemCommand(() => _controller.MakeVisible(item)))
                   : (IDiagramItemCommand)command;
        }

        public IDiagramItemCommand CreateMoveCommand(IDiagramItem item, PointF location, bool undoable = false, bool makeVisible = true)
        {
            // The current size is kept and only the position changes: an item at (10,10) with size
            // 50x20 moved to (30,40) gets bounds (30,40,50,20).
            return CreateUpdateBoundsCommand(item, new RectangleF(location, item.Bounds.Size), undoable, makeVisible);
        }

        public IDiagramItemCommand CreateResizeCommand(IDiagramItem item, SizeF size, bool undoable = false, bool makeVisible = true)
        {
            // The position comes from item.Position, and only the size is replaced.
            return CreateUpdateBoundsCommand(item, new RectangleF(item.Position, size), undoable, makeVisible);
        }

        public IDiagramItemCommand CreateRotateCommand(IDiagramItem item, float angle, bool undoable = false)
        {
            // Rotation follows the same coerce-then-wrap path as bounds updates, but never adds a
            // scroll-into-view step.
            var newState = item.Rotate(angle);

            foreach (var listener in _listeners)
            {
                newState = listener.CoerceState(newState);
            }

            IDiagramItemCommand command;
            if (undoable)
            {
                var oldState = item.SaveState();
                command = new UndoableStateCommand(ManipulationService.RotateCommandName, item, oldState, newState);
            }
            else
            {
                command = new ApplyStateCommand(ManipulationService.RotateCommandName, item, newState);
            }

            return command;
        }

        public IUndoableCommand CreateAlignCommand(IDiagramItem[] items, ItemAlignment alignment, ItemAlignmentTo to)
        {
            // Alignment to the surface uses the rectangle from the origin to the surface size;
            // otherwise it uses the bounds of the current selection.
            var bounds = to == ItemAlignmentTo.Surface
                       ? new RectangleF(new PointF(0, 0), _controller.SurfaceAreaSize)
                       : _controller.SelectionService.Selection.Bounds;

            // Passing true for undoable sends CreateMoveCommand down the undoable branch, whose
            // results are IUndoableCommand, so the Cast succeeds.
            var commands = items.Select(item => CreateMoveCommand(item, AlignItem(item, bounds, alignment), true))
                                .Cast<IUndoableCommand>().ToArray();

            // All the moves share one chain, so they can be recorded and undone as one step.
            return new UndoableCommandsChain(ManipulationService.MoveCommandName, commands);
        }

        /// <summary>
        /// 指定したアイテムの位置を、指定した基準となるサイズデータのbounds領域における
        /// alignmentプロパティで指定したルールに従って算出し、返します。
        /// </summary>
        private PointF AlignItem(IDiagramItem item, RectangleF bounds, ItemAlignment alignment)
        {
            // Only one axis changes. For HorizontalCenter with bounds spanning X 0 to 200 and an
            // item 50 wide, the new X is 100 - 25 = 75 and Y is kept.
            var location = item.Bounds;
            switch (alignment)
            {
                case ItemAlignment.HorizontalLeft:
                    return new PointF(bounds.Left, location.Y);

                case ItemAlignment.HorizontalCenter:
                    return new PointF(bounds.CenterX() - (location.Width / 2), location.Y);

                case ItemAlignment.HorizontalRight:
                    return new PointF(bounds.Right - location.Width, location.Y);

                case ItemAlignment.VerticalTop:
                    return new PointF(location.X, bounds.Top);

                case ItemAlignment.VerticalCenter:
                    return new PointF(location.X, bounds.CenterY() - (location.Height / 2));

                case ItemAlignment.VerticalBottom:
                    return new PointF(location.X, bounds.Bottom - location.Height);
            }

            // Any alignment value outside the six handled cases ends up here.
            throw new InvalidOperationException();
        }

        public void Subscribe(IManipulationServiceListener listener)
        {
            _listeners.Add(listener);
        }

        public void Unsubscribe(IManipulationServiceListener listener)
        {
            _listeners.Remove(listener);
        }

        private IGraphController _controller;

        private readonly ISet<IManipulationServiceListener> _listeners;

        public static string UpdateBoundsCommandName = "Update Bounds";

        public static string MoveCommandName = "Move Item";
        
        public static string ResizeCommandName = "Resize Item";

        public static string RotateCommandName = "Rotate Item";
    }
}
