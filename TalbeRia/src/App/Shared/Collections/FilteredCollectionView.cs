/*
 * Presents a source sequence as a sorted, then filtered, list snapshot and raises
 * collection-change events as that snapshot changes. The constructor hooks the source's
 * CollectionChanged, when it has one, and each item's PropertyChanged. Any such event rebuilds the
 * whole snapshot through RefreshView, then compares the old and new snapshots for one item to emit
 * Add, Remove or Move events. Changing the sort or filter raises a single Reset instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
namespace TalbeRia.App.Shared.Collections;

public class FilteredCollectionView<T, TSorkKey> : IEnumerable<T>, INotifyCollectionChanged {
    
    public FilteredCollectionView(IEnumerable<T> source, Func<T, TSorkKey> sortFunction, ListSortDirection direction, Func<T, int, bool> filterFunction) {
        _source = source;
        if (source is INotifyCollectionChanged) {
            (source as INotifyCollectionChanged).CollectionChanged += OnSourceCollectionChanged;
        }
        _sortFunction = sortFunction;
        _direction = direction;
        _filterFunction = filterFunction;
        // This must run before anything enumerates or diffs the view, since _view stays null until
        // then.
        RefreshView();
        AttachPropertyChangedHandlers(_source);
    }
  
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public void SetSort(Func<T, TSorkKey> sortFunction, ListSortDirection direction) {
        _sortFunction = sortFunction;
        _direction = direction;
  
        RefreshView();
        // A new sort can reorder many items at once, so listeners get one Reset rather than a
        // per-item diff.
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
  
    public void SetFilter(Func<T, int, bool> filterFunction) {
        _filterFunction = filterFunction;
        RefreshView();
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
  
    public IEnumerator<T> GetEnumerator() => _view.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  
    public void RefreshView() {
        IEnumerable<T> view = _source;
  
        // Sorting comes first, so the filter's int argument is an item's position in the sorted
        // order, not in the source; a filter such as (x, i) => i < 3 keeps the first three after
        // sorting.
        if (_sortFunction is not null) { view = (_direction == ListSortDirection.Ascending) ? view.OrderBy(_sortFunction) : view.OrderByDescending(_sortFunction); }
        if (_filterFunction is not null) { view = view.Where(_filterFunction); }
        // ToList fixes a snapshot, so enumeration and diffs work on stable data rather than a
        // query rerun against the changing source.
        _view = view.ToList();
    }
  
    private void AttachPropertyChangedHandlers(IEnumerable<T> items) {
        foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>()) {
            item.PropertyChanged += OnItemPropertyChanged;
        }
    }
  
    private void DetachPropertyChangedHandlers(IEnumerable<T> items) {
        foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>()) {
            item.PropertyChanged -= OnItemPropertyChanged;
        }
    }

    private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        // The view from before this change is kept so it can be diffed against the rebuilt one.
        List<T> oldView = _view!;
        RefreshView();
  
        IEnumerable<NotifyCollectionChangedEventArgs> changes;
        // Only an Add is diffed, and only for its first new item; removes, replaces, moves and
        // resets all become one Reset.
        if (e.Action == NotifyCollectionChangedAction.Add) {
            changes = GetChangesForProperty(oldView, _view!, e.NewItems!.OfType<T>().FirstOrDefault()!);
        } else {
            changes = new[] { new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset) };
        }
  
        foreach (NotifyCollectionChangedEventArgs change in changes) {
            CollectionChanged?.Invoke(this, change);
        }

        // Handlers are hooked after listeners are told. Items that left the source are unhooked so
        // their later edits no longer rebuild the view.
        if (e.NewItems is not null) {
            AttachPropertyChangedHandlers(e.NewItems.Cast<T>());
        }
  
        if (e.OldItems is not null) {
            DetachPropertyChangedHandlers(e.OldItems.Cast<T>());
        }
    }

    /// <summary>
    /// Any property change on any item rebuilds the view and diffs it for that item alone, so one
    /// edit may yield zero, one or two events.
    /// </summary>
    private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e) {
        List<T> oldView = _view!;
        T changedItem = (T)sender!;
        RefreshView();
        foreach (NotifyCollectionChangedEventArgs change in GetChangesForProperty(oldView, _view!, changedItem)) {
            CollectionChanged?.Invoke(this, change);
        }
    }
  
    /// <summary>
    /// Compares the item's index in the old and new snapshots; equal indexes, including absent from
    /// both (-1), yield no event.
    /// </summary>
    private IEnumerable<NotifyCollectionChangedEventArgs> GetChangesForProperty(List<T> oldView, List<T> newView, T? changedItem) {
        int oldIdx = oldView.IndexOf(changedItem!);
        int newIdx = newView.IndexOf(changedItem!);

        if (oldIdx == newIdx) {
            yield break;
        }

        if (oldIdx == -1 && newIdx != -1)
        {
            yield return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add, changedItem, newIdx);

            // An item entering an index-based filter can push another out. With i < 3, old view
            // [a,b,c] and d entering at 1 give [a,d,b], so c is gone. Inserting d into a copy of
            // the old view gives [a,d,b,c], where c sits at 3, so Remove is raised at 3, matching
            // what listeners hold after the Add. SingleOrDefault throws if more than one item
            // left.
            var changeShifted = oldView.Except(newView).SingleOrDefault();
            if (changeShifted is not null) {
                var tempView = oldView.ToList();
                tempView.Insert(newIdx, changedItem!);
                int oldIdx2 = tempView.IndexOf(changeShifted);
                yield return new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, changeShifted, oldIdx2);
            }
        } else if (oldIdx != -1 && newIdx == -1) {
            yield return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Remove, changedItem, oldIdx);

            // Likewise, taking one item out of an index-based filter can let the next one in;
            // after the Remove, its index in the new view is where listeners insert it.
            var changeEntered = newView.Except(oldView).SingleOrDefault();
            if (changeEntered is not null) {
                yield return new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, changeEntered, newView.IndexOf(changeEntered));
            }
        } else if (oldIdx != -1 && newIdx != -1) {
            // Present in both snapshots: reported as one Move from oldIdx to newIdx, with the
            // items it shifts implied rather than reported.
            yield return new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Move, changedItem, newIdx, oldIdx);
        }
    }
  
    // PRIVATE FIELDS:
    // Keep a reference to our inner collection, which contains both
    // items that do and don't match the filter function.
    private IEnumerable<T> _source;
    /// <summary>
    /// Replaced whole by RefreshView; handlers read it before refreshing to keep the prior
    /// snapshot.
    /// </summary>
    private List<T> _view = null!;
    // Store the sort direction so it may be applied while we work.
    private ListSortDirection _direction;
    // Store the sort function
    private Func<T, TSorkKey> _sortFunction;
    // Store the filter function
    private Func<T, int, bool> _filterFunction;
}
