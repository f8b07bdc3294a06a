/*
 * Builds the items of the diagram surface's context menu from the current selection and where the
 * mouse is. When attached, the tool keeps the graph's live selection and, once the diagram has
 * loaded, the surface's ContextMenu. DisplayContextMenu passes the mouse position to GetMenu and
 * assigns the result as the menu's ItemsSource. GetMenu picks one of three item sets: the surface
 * set, the set for a single item, or the shared selection set. It then adds a group or ungroup
 * entry in front.
 */
#region

using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Controls.Utils;
using TalbeRia.Core.Diagrams.Base;

using TalbeRia.Core;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Prism.Commands;
using Splat;

#endregion

namespace TalbeRia.Controls.Diagrams.Tools
{
    public class ContextMenuTool : ToolBase
    {
        #region Fields
        /// <summary>
        /// Stays null until the diagram has loaded and again after detach; while it is null,
        /// DisplayContextMenu does nothing.
        /// </summary>
        private ContextMenu _menu;

        /// <summary>
        /// GetMenu reads Count, Bounds and the items of this selection without checking for null,
        /// so it must only be called while the tool is attached.
        /// </summary>
        private ICompositeDiagramItem _selection;

        // these menus are related to the diagram surface
        private readonly MenuInformation[] _outside_selection;

        private readonly MenuInformation[] _inside_selection;

        // these menus are related to the selection made directly
        private readonly MenuInformation _group;
        private readonly MenuInformation _ungroup;

        #endregion

        #region Constructors

        public ContextMenuTool()
        {
            // Shown when nothing is selected or the click is outside the selection bounds; a null
            // entry sits between the undo/redo pair and paste.
            _outside_selection = new[]
            {
                new MenuInformation(Language.DiagramEditViewModel_MENU_Undo, ApplicationCommands.Undo),
                new MenuInformation(Language.DiagramEditViewModel_MENU_Redo, ApplicationCommands.Redo),
                null,
                new MenuInformation(Language.DiagramEditViewModel_MENU_Paste, ApplicationCommands.Paste)
            };

            _inside_selection = new[]
            {
                new MenuInformation(Language.DiagramEditViewModel_MENU_Cut, ApplicationCommands.Cut),
                new MenuInformation(Language.DiagramEditViewModel_MENU_Copy, ApplicationCommands.Copy),
                null,
                new MenuInformation(Language.DiagramEditViewModel_DELETE, ApplicationCommands.Delete),
            };

            _group = new MenuInformation(Language.DiagramEditViewModel_MENU_Group, DiagramCommands.GroupCommand);
            _ungroup = new MenuInformation(Language.DiagramEditViewModel_MENU_Ungroup, DiagramCommands.UngroupCommand);
        }

        #endregion

        #region Methods

        public void DisplayContextMenu()
        {
            if (_menu == null) return;

            // The position is taken relative to the diagram surface, and GetMenu converts it with
            // FromNative before comparing it with the selection bounds and hit-testing.
            _menu.ItemsSource = GetMenu(Mouse.GetPosition(_diagram.Surface));
        }

        protected override void OnAttached(Diagram diagram)
        {
            // At attach time the surface may not exist yet, so the menu is fetched on load; if the
            // surface is still null then, _menu stays null.
            diagram.ExecuteWhenLoaded(() =>
            {
                if (_diagram.Surface == null)
                    return;

                _menu = diagram.Surface.ContextMenu;
            });

            _selection = _graph.SelectionService.Selection;
        }

        protected override void OnDetached(Diagram diagram)
        {
            _menu = null;
            _selection = null;
        }

        protected virtual MenuInformation[] GetMenu(Point mousePosition)
        {
            // If the selection is empty, Bounds is never consulted, because the Count test
            // short-circuits the check.
            if (_selection.Count == 0 || !_selection.Bounds.Contains(mousePosition.FromNative()))
                return _outside_selection;

            var item =
                _diagram?.Layers?.TopLayer?.GetItemUnderMouse(mousePosition.FromNative());

            MenuInformation[] result;

            // An item's own menu is used only when exactly one item is selected and the item under
            // the mouse is that selected, visualizable item; clicking empty space inside the
            // bounds gives the shared cut/copy/delete set.
            if (_selection.Count == 1 && item is IVisualizableDiagramItem && item.IsSelected)
                result = (item as IVisualizableDiagramItem).GetContextMenu();
            else
                result = _inside_selection;

            // The selection is non-empty here, so All cannot pass vacuously. Example: three plain
            // shapes selected gives the group entry; one selected group gives the ungroup entry.
            if (_selection.All(c => c is IGroupDiagramItem))
                result = result.AddFront(_ungroup, null);
            else if (_selection.Count > 1)
                result = result.AddFront(_group, null);

            return result;
        }
        #endregion
    }
}
