/*
 * Keeps a composite item that holds the current selection in step with each item's own selected
 * flag. Locked items are never added: Select ignores them, SelectMany filters them out, and
 * AddToSelection returns early. Each change toggles the item's flag and also adds it to or removes
 * it from the composite, so the two stay matched.
 */
using System.Linq;

using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Services
{
    public class SelectionService : ISelectionService
    {
        public SelectionService(ISelectionItemFactory selectionFactory)
        {
            // The composite is created once and lasts as long as the service, and Selection
            // exposes this same instance.
            _selection = selectionFactory.Create();
        }

        public ICompositeDiagramItem Selection
        {
            get { return _selection; }
        }

        public void Attach(IGraphController controller)
        {
            _controller = controller;
        }

        public void Select(IDiagramItem item)
        {
            // A locked item leaves the existing selection untouched instead of clearing it.
            if (item.IsLocked)
            {
                return;
            }

            // This goes through SelectMany, so selecting one item replaces the whole selection
            // with it.
            SelectMany(new[] { item });
        }

        public void SelectMany(System.Collections.Generic.IList<IDiagramItem> items)
        {
            if (items.Any(c => c.IsLocked))
            {
                items = items.Where(c => !c.IsLocked).ToArray();
            }

            // These are the items that are currently selected but absent from the new list, so
            // they will be deselected.
            var withoutSelection = _selection.Except(items).ToList();

            System.IDisposable disposable = null;
            if (withoutSelection.Count > 0)
            {
                // One Replace event describing the new items and the removed items is handed to
                // the composite, and the returned handle is disposed by the using block after all
                // changes.
                var args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace,
                                                                                               items as System.Collections.IList, (System.Collections.IList)withoutSelection);

                disposable = ((TalbeRia.Core.Collections.ICollectionDeferrable)_selection).DeferCollectionChanged(args);
            }

            // The using statement accepts null, so when nothing is removed the changes run without
            // deferral.
            using (disposable)
            {
                foreach (var item in withoutSelection)
                {
                    item.ToggleSelected(false);
                    _selection.Remove(item);
                }

                foreach (var item in items)
                {
                    // Items that are already selected are skipped so they are not added twice.
                    // With selection {A,B} and SelectMany([B,C]), A is removed, B is skipped and C
                    // is added.
                    if (item.IsSelected) continue;

                    item.ToggleSelected(true);
                    _selection.Add(item);
                }
            }
        }

        public void AddToSelection(IDiagramItem item)
        {
            if (item.IsLocked)
            {
                return;
            }

            // This toggles the item, so calling it on an item that is already selected deselects
            // it.
            item.ToggleSelected(!item.IsSelected);
            if (item.IsSelected)
            {
                _selection.Add(item);
            }
            else
            {
                _selection.Remove(item);
            }
        }

        public void RemoveFromSelection(IDiagramItem item)
        {
            if ((item == null) || !_selection.Contains(item))
            {
                return;
            }

            item.ToggleSelected(false);
            _selection.Remove(item);
        }

        public void ClearSelection()
        {
            // All flags are cleared first and the composite is then emptied in one call, so the
            // loop never changes the collection it is iterating.
            foreach (var item in _selection)
            {
                item.ToggleSelected(false);
            }

            _selection.Clear();
        }

        private IGraphController _controller;

        private ICompositeDiagramItem _selection;
    }
}
