/*
 * Turns on in-place editing for an editable item that is double-clicked while selected. It turns
 * editing off again once that item leaves the selection. The double-click handler reads
 * ItemDirectlyUnderMouse and remembers the item it switched on. A collection-changed subscription
 * on the diagram's selection, made on attach and removed on detach, watches for the item to leave.
 * The other mouse handlers are empty.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Tools
{
    public class EditTool : ToolBase, IMouseDoubleClickTool
    {
        #region Fields
        private ICompositeDiagramItem _selection;
        /// <summary>
        /// The item last put into edit mode, or null; it is kept so that edit mode can be switched
        /// off later.
        /// </summary>
        private IEditableItem _set;
        #endregion

        #region Properties
        /// <summary>
        /// Set from outside; the double-click handler only reads it, so it must already be current
        /// when the event arrives.
        /// </summary>
        public IDiagramItem ItemDirectlyUnderMouse { get; set; }
        #endregion

        #region Methods
        public void OnSurfaceMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Double-clicking an item that is not selected does nothing; the first click normally
            // has to select it.
            if (ItemDirectlyUnderMouse is IEditableItem && ItemDirectlyUnderMouse.IsSelected)
            {
                _set = ItemDirectlyUnderMouse as IEditableItem;
                _set.ExecuteCommand(ShapeCommands.ToggleEditModeCommand, true, null);
                // The event is marked handled only when editing started, so other double-click
                // handling still sees events on non-editable items.
                e.Handled = true;
            }
        }

        public void OnSurfaceMouseDown(MouseButtonEventArgs e)
        {
        }

        public void OnSurfaceMouseMove(MouseEventArgs e)
        {
        }

        public void OnSurfaceMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }

        public void OnSurfaceMouseUp(MouseButtonEventArgs e)
        {
        }

        protected override void OnAttached(Diagram diagram)
        {
            // The selection must implement INotifyCollectionChanged; otherwise the cast yields
            // null and the subscription throws.
            _selection = diagram.Selection;
            (_selection as INotifyCollectionChanged).CollectionChanged += OnSelectionChanged;
        }

        protected override void OnDetached(Diagram diagram)
        {
            (_selection as INotifyCollectionChanged).CollectionChanged -= OnSelectionChanged;
            _selection = null;
            _set = null;
        }

        private void OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: item A is being edited and the user selects B. The selection no longer
            // contains A, so A leaves edit mode and the field is cleared.
            if (_set != null && !_selection.Contains((IDiagramItem)_set))
            {
                _set.ExecuteCommand(ShapeCommands.ToggleEditModeCommand, false, null);
                _set = null;
            }
        }
        #endregion
    }
}
