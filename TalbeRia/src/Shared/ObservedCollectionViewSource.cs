using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Specialization of the <see cref="CollectionViewSource"/> that handles
    /// adding and removing items from the <see cref="CollectionViewSource.Source"/>
    /// property.
    /// </summary>
    public class ObservedCollectionViewSource: CollectionViewSource
    {
        /// <inheritdoc />
        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            // Handlers are taken off the old source before the base class switches views, so items
            // leaving the view stop triggering refreshes.
            if (oldSource != null)
            {
                this.HookChanges(oldSource, true);
            }

            if (newSource != null)
            {
                this.HookChanges(newSource, false);
            }

            base.OnSourceChanged(oldSource, newSource);
        }

        /// <summary>
        /// Attach or detach event handlers from an object.
        ///
        /// Removes or adds the object to the listener.
        /// </summary>
        /// <param name="source">Source to be observed.</param>
        /// <param name="remove">If event handlers must be removed.</param>
        private void HookItemChanges(object source, bool remove)
        {
            // Only listen to items that are INotifyPropertyChanged, since they're required to refresh
            if (!(source is INotifyPropertyChanged changed))
            {
                return;
            }

            if (remove)
            {
                // Weak events keep observed items from holding this view source alive.
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                    changed, nameof(INotifyPropertyChanged.PropertyChanged), this.OnPropertyChanged);
            }
            else
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                    changed, nameof(INotifyPropertyChanged.PropertyChanged), this.OnPropertyChanged);
            }
        }

        /// <summary>
        /// Iterates through all sources and add or remove them as listeners.
        /// </summary>
        /// <param name="items">Sources.</param>
        /// <param name="remove">Add/remove listeners flag.</param>
        private void HookItemsChanges(IEnumerable items, bool remove)
        {
            foreach (var item in items)
            {
                this.HookItemChanges(item, remove);
            }
        }

        /// <summary>
        /// Adds or removes items from the observed collection and refresh the view to reflect
        /// the changes.
        /// </summary>
        /// <param name="source">Source to be added to the listeners.</param>
        /// <param name="remove">Add/remove listeners flag.</param>
        private void HookChanges(object source, bool remove)
        {
            if (source is INotifyCollectionChanged notify)
            {
                if (remove)
                {
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(
                        notify, nameof(INotifyCollectionChanged.CollectionChanged), this.OnCollectionChanged);
                }
                else
                {
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(
                        notify, nameof(INotifyCollectionChanged.CollectionChanged), this.OnCollectionChanged);
                }
            }

            // Any source is cast to IEnumerable, so a non-enumerable source throws here. Items are
            // hooked even when the collection itself raises no change events.
            this.HookItemsChanges((IEnumerable)source, remove);
        }

        /// <summary>
        /// Checks if the <paramref name="args"/> {property changed arguments
        /// object that identifies the updated property} corresponds to a
        /// sorting or grouping property and refreshes the view when it is so.
        /// </summary>
        /// <param name="sender">Event sender, not used.</param>
        /// <param name="args">Arguments with the property that changed.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Sort property changed
            // If this property is a sort or group description, then refresh the UI
            // so that it will be sorted or grouped
            var changed = false;
            foreach (var sort in this.SortDescriptions)
            {
                if (sort.PropertyName == args.PropertyName)
                {
                    changed = true;
                    break;
                }
            }

            if (!changed)
            {
                foreach (var group in this.GroupDescriptions)
                {
                    // Only PropertyGroupDescription is matched by name; other group descriptions
                    // never trigger a refresh.
                    if (group is PropertyGroupDescription groupDescription
                        && groupDescription.PropertyName == args.PropertyName)
                    {
                        changed = true;
                        break;
                    }
                }
            }

            // If property changed and need to refresh, do so
            if (changed)
            {
                // A full refresh re-sorts and re-groups the whole view. It is the only way a plain
                // collection view notices a key change.
                this.View.Refresh();
            }
        }

        /// <summary>
        /// Handles a <see cref="INotifyCollectionChanged.CollectionChanged"/> event when a new item is
        /// added to or removed from a <see cref="INotifyCollectionChanged"/> collection.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Arguments of the event.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // New items added
            if (args.NewItems != null)
            {
                this.HookItemsChanges(args.NewItems, false);
            }

            // Old items removed
            if (args.OldItems != null)
            {
                this.HookItemsChanges(args.OldItems, true);
            }
        }
    }
}
