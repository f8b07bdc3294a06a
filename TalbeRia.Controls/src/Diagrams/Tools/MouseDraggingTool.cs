/*
 * Moves the whole current selection when the user presses on an item or inside the selection and
 * then drags. Mouse down only records the press point and whether this gesture belongs to the
 * tool. The first move that wins activation from the tool manager saves the selection's starting
 * state. Each later move adds the mouse delta to a running position, locks it to one axis while
 * Shift is held, lets the snap service adjust it, and applies the new bounds. Mouse up records one
 * undoable move from the saved and last applied states, then resets. Key events only track the
 * Shift modifier.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Diagrams.Snapping;
using Splat;
using TalbeRia.Core;
using Point = System.Windows.Point;

namespace TalbeRia.Controls.Diagrams.Tools
{
    /// <summary>
    /// Tool allowing to drag diagram items in the surface.
    /// </summary>
    public class MouseDraggingTool : ToolBase, IMouseToolListener, IKeyboardListener
    {
        #region Private Fields

        private ISelectionService _selectionService;
        private ICompositeDiagramItem _selection;
        private Point _regionMousePoint;
        private PointF _previousPosition;
        private bool _handleMouse;
        private bool _shiftPressed;
        private DiagramItemState _initialState;
        private DiagramItemState _changedState;
        private Func<Vector, Vector> _drags;
        private SnapTool _snap;
        private IDiagramItem _itemDirectlyUnderMouse;

        #endregion Private Fields

        /// <summary>
        /// This class reads this on mouse down and on activation, and only ever clears it on
        /// detach; other code must set it.
        /// </summary>
        public IDiagramItem ItemDirectlyUnderMouse {
            get { return _itemDirectlyUnderMouse; }
            set { _itemDirectlyUnderMouse = value; }
        }

        #region ToolBase implementation

        protected override void OnAttached(Diagram diagram)
        {
            // Every later handler uses this cached composite rather than asking the service again.
            _selectionService = _graph.SelectionService;
            _selection = _selectionService.Selection;
            // This may be null, so every use goes through a null-conditional check.
            _snap = _manager.GetServiceOfType<SnapTool>();
        }

        protected override void OnDetached(Diagram diagram)
        {
            _selectionService = null;
            _selection = null;
            _snap = null;
            ItemDirectlyUnderMouse = null;
        }

        #endregion ToolBase implementation

        #region IMouseToolListener implementation

        public void OnSurfaceMouseDown(MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(_diagram.Surface);
            // The press is tracked only when an item is directly under the mouse, or it falls
            // inside a non-empty selection. Otherwise later moves and the release are ignored.
            _handleMouse = ItemDirectlyUnderMouse != null || ((_selection.Count > 0) && _selection.ContainsPoint(mousePoint.FromNative()));
            if (!_handleMouse)
                return;
            _regionMousePoint = mousePoint;
        }

        private Vector AllowedDraggingHorizontal(Vector drag)
        {
            return new Vector(drag.X, 0);
        }

        private Vector AllowedDraggingVertical(Vector drag)
        {
            return new Vector(0, drag.Y);
        }

        public void OnSurfaceMouseMove(MouseEventArgs e)
        {
            // RequestActive activates the tool on the first move, not on the press, and
            // OnActivated then saves the starting state.
            if (!_handleMouse || !RequestActive() || _selection.Count == 0)
                return;

            Point mousePoint = e.GetPosition(_diagram.Surface);
            // This is the delta since the previous move event, because the end of this method
            // moves the reference point forward each time.
            Vector drag = mousePoint - _regionMousePoint;

            if(_shiftPressed){
                // The axis is chosen once, on the first non-zero delta while Shift is held, and
                // kept until Shift changes or the tool resets. For example, (5,-2) picks
                // horizontal, so a later (3,4) becomes (3,0). A tie such as (3,3) picks vertical,
                // because the comparison is strict.
                if(_drags == null && 
                    (drag.X != 0 || drag.Y != 0)){
                    if(Math.Abs(drag.X) > Math.Abs(drag.Y)){
                        _drags = AllowedDraggingHorizontal;
                    }else {
                        _drags = AllowedDraggingVertical;
                    }
                }
                if(_drags != null){
                    drag = _drags(drag);
                }
            }
            // The running position stores only raw deltas. The snap offset is added to next after
            // that, so snapping never builds up across moves. For example, from (10,10) a drag of
            // (4,0) stores (14,10); a snap of (1,0) applies (15,10), but the next move starts from
            // (14,10).
            PointF next = _previousPosition.Add((float)drag.X, (float)drag.Y);
            _previousPosition = next;

            if (_snap?.CanSnap == true)
            {
                DiagramItemSnap snap = _snap.Snap(new RectangleF(next, _selection.Size));
                if (snap.IsSuccessful)
                    next = next.Add(snap.SnapVector);
            }

            // The returned state is kept as the after state of the undo command built on mouse up.
            _changedState = _selection.UpdateBounds(new RectangleF(next, _selection.Size));
            _selection.ApplyState(_changedState);
            // Asks the graph to bring the current mouse position into view.
            _graph.MakeVisible(mousePoint.FromNative());

            _regionMousePoint = mousePoint;
        }

        public void OnSurfaceMouseUp(MouseButtonEventArgs e)
        {
            if (!_handleMouse)
                return;

            // A plain click never activates the tool, and a drag that ends at the start position
            // changes nothing, so neither adds an undo entry.
            if (IsActive && _selection.Position != _initialState.Position && _selection.Count > 0)
            {
                _graph.UndoRedoService.Add(
                    new UndoableStateCommand(UndoCommandNames.MoveItems, _selection,
                                             _initialState, _changedState));
            }

            // Reset ends the gesture and clears the saved state and the axis lock; Handled stops
            // further routing of this release event.
            Reset();
            e.Handled = true;
        }

        public void OnSurfaceMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }

        public void OnSurfaceMouseDoubleClick(MouseButtonEventArgs e)
        {
        }

        #endregion IMouseToolListener implementation

        #region IKeyboardListener implementation

        public void OnSurfaceKeyDown(KeyEventArgs e)
        {
            CheckModifiers();
        }

        public void OnSurfaceKeyUp(KeyEventArgs e)
        {
            CheckModifiers();
        }

        #endregion IKeyboardListener

        public override void Cancel()
        {
            // Cancel only acts while a press is tracked. It records no undo entry and leaves the
            // last applied bounds in place.
            if (!_handleMouse)
                return;
            
            Reset();
        }

        #region Protected Overrides

        /// <summary>
        /// Overrides to set the appropriate mouse cursor.
        /// </summary>
        protected override void OnActivated()
        {
            // The item under the mouse is selected first, so the state saved below includes it.
            if (ItemDirectlyUnderMouse != null && !ItemDirectlyUnderMouse.IsSelected)
            {
                _selectionService.Select(ItemDirectlyUnderMouse);
            }
            _diagram.Surface.Cursor = Cursors.SizeAll;
            _initialState = _selection.SaveState();
            // The running position is seeded with the selection's start, so move deltas accumulate
            // from there.
            _previousPosition = _initialState.Position;
            if(_snap?.CanSnap == true)
            {
                // Snapping is switched on only if it is allowed at activation, while Reset
                // switches it off every time.
                _snap.Activate();
            }
        }

        /// <summary>
        /// Overrides to restore the mouse cursor.
        /// </summary>
        protected override void OnDeactivated()
        {
            _diagram.Surface.ClearValue(FrameworkElement.CursorProperty);
        }

        #endregion Protected Overrides

        #region Private Methods

        private void Reset()
        {
            _handleMouse = false;
            // Deactivate runs OnDeactivated, which restores the cursor, and does nothing if the
            // tool never became active.
            Deactivate();
            _initialState = null;
            _snap?.Deactivate();
            _drags = null;
        }

        private void CheckModifiers()
        {
            // The state is read from Keyboard rather than the event, so any key press or release
            // re-syncs Shift. A change clears the axis lock, so the next move picks the axis again
            // or moves freely.
            bool newShift = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
            
            bool changed = _shiftPressed != newShift;
            
            _shiftPressed = newShift;

            if(changed)
            _drags = null;
        }
        #endregion Private Methods
    }
}
