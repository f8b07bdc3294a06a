/*
 * Handles clicks and rubberband selection on the diagram surface. A press with no item under the
 * mouse and outside the current selection marks a band as pending. The first move that wins
 * activation clears the selection, shows the band adorner and captures the mouse; later moves
 * stretch the band from the press point. On release, an active band selects top-layer items whose
 * bounds lie fully inside it. A release without a band selects the item, adds it with Shift, or
 * clears the selection on empty space.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams.Visuals.Adorners;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Controls.Utils;
using Splat;
using TalbeRia.Core;

namespace TalbeRia.Controls.Diagrams.Tools
{
    public class MouseSelectionTool : ToolBase, IMouseToolListener
    {
        #region Private Fields


        private ISelectionService _selectionService;
        private RubberbandAdorner _adorner;
        private bool _rubberbandPending;
        private Rect _region;
        private Point _regionMousePoint;
        private IDiagramItem _itemDirectlyUnderMouse;

        #endregion Private Fields

        #region Public Properties
        public IDiagramItem ItemDirectlyUnderMouse {
            get { return _itemDirectlyUnderMouse; }
            set { _itemDirectlyUnderMouse = value; }
        }
        #endregion

        #region ToolBase implementation

        protected override void OnAttached(Diagram diagram)
        {
            _selectionService = _graph.SelectionService;
            // Creating the adorner waits until the diagram has loaded, and it is skipped if there
            // is no surface then.
            diagram.ExecuteWhenLoaded(CreateRubberband);
        }

        protected override void OnDetached(Diagram diagram)
        {
            _selectionService = null;
            ItemDirectlyUnderMouse = null;
        }

        #endregion ToolBase implementation

        #region IMouseToolListener implementation

        public void OnSurfaceMouseDown(MouseButtonEventArgs e)
        {
            ICompositeDiagramItem newSelection = _selectionService.Selection;
            Point mousePoint = e.GetPosition(_diagram.Surface);
            // A press on an item, or inside a non-empty selection, starts no band.
            _rubberbandPending = ItemDirectlyUnderMouse == null && (_diagram?.Surface != null) && ((newSelection.Count == 0) || !newSelection.ContainsPoint(mousePoint.FromNative()));
            if (!_rubberbandPending)
                return;
            _regionMousePoint = mousePoint;
        }

        public void OnSurfaceMouseMove(MouseEventArgs e)
        {
            // Once active, moves keep updating the band even though the pending flag has been
            // cleared.
            if (!_rubberbandPending && !IsActive)
                return;

            // ActivateRubberbandMode clears the pending flag, so it runs only once per gesture.
            if (_rubberbandPending && RequestActive())
                ActivateRubberbandMode();

            Point mousePoint = e.GetPosition(_diagram.Surface);
            // A Rect built from two points is normalized, so dragging up or left works. For
            // example, a press at (50,50) and the mouse at (20,30) give X=20, Y=30, width 30,
            // height 20.
            _region = new Rect(_regionMousePoint, mousePoint);
            _adorner.BandBounds = _region;
        }

        public void OnSurfaceMouseUp(MouseButtonEventArgs e)
        {
            _rubberbandPending = false;
            if (IsActive)
            {
                DeactivateRubberbandMode();
                if(_diagram.Layers.TopLayer != null)
                {
                    // Only logical items of the top layer are considered, and SelectionFilter
                    // requires full containment, not just overlap.
                    IDiagramItem[] region = _diagram.Layers.TopLayer.LogicalItems.Where(SelectionFilter).ToArray();
                    _selectionService.SelectMany(region);
                }
            }
            else
            {
                // A release without a band uses the item under the mouse; a null item clears the
                // selection.
                bool shift = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                SelectOrToggle(shift, ItemDirectlyUnderMouse);
            }
        }

        public void OnSurfaceMouseRightButtonUp(MouseButtonEventArgs e)
        {
            IDiagramItem diagramItem = ItemDirectlyUnderMouse;

            // Right-click selects an unselected item alone, but leaves the selection unchanged if
            // the item is already selected.
            if (diagramItem != null && !diagramItem.IsSelected)
            {
                _selectionService.Select(diagramItem);
            }
        }

        public void OnSurfaceMouseDoubleClick(MouseButtonEventArgs e)
        {
        }

        #endregion IMouseToolListener implementation

        public override void Cancel()
        {
            // During a band, Cancel ends it without restoring the selection that activation
            // cleared. Otherwise it clears the selection.
            if (IsActive)
            {
                DeactivateRubberbandMode();
            }
            else
                _selectionService.ClearSelection();
        }

        internal void SelectOrToggle(bool addToSelection, IDiagramItem item)
        {
            if (item == null)
            {
                _selectionService.ClearSelection();
                return;
            }
            if (addToSelection)
                _selectionService.AddToSelection(item);
            else
                _selectionService.Select(item);
        }


        #region Private Methods

        private void CreateRubberband()
        {
            if (_diagram.Surface == null)
                return;
            _adorner = new RubberbandAdorner(_diagram);
        }

        private bool SelectionFilter(IDiagramItem item)
        {
            return _region.Contains(item.Bounds.ToNative());
        }

        private void ActivateRubberbandMode()
        {
            _rubberbandPending = false;
            _diagram.Surface.RegisterAdorner(_adorner);
            // Capturing the mouse on the diagram keeps move and release events arriving even when
            // the pointer leaves it.
            _diagram.CaptureMouse();
            _diagram.Cursor = Cursors.Cross;

            // Clearing here makes the band result replace the previous selection rather than add
            // to it.
            _selectionService.ClearSelection();
        }

        private void DeactivateRubberbandMode()
        {
            _diagram.ReleaseMouseCapture();
            _diagram.ClearValue(FrameworkElement.CursorProperty);
            _diagram.Surface.UnregisterAdorner(_adorner);
            // This returns IsActive to false, so the next move needs a new pending press.
            Deactivate();
        }

        #endregion Private Methods
    }
}
