/*
 * Keeps an observable list of timestamped items for each named category, loaded from the
 * persistent store, and writes each addition or repeat back to that store. RegisterCategory must
 * come first: it loads the stored timestamps and turns them into items through the factory. Until
 * it has run, GetItems, GetPopularView and GetRecentView throw for that name and AddItem returns
 * false. The popular and recent views are built over that same collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TalbeRia.App.EditModule.Models;
using TalbeRia.App.Shared.Collections;
using TalbeRia.Infrastructure.Persistance;
using System;
using TalbeRia.App.Model;

namespace TalbeRia.App.EditModule
{
    public class PersistanceService : IPersistanceService
    {
        private Dictionary<string, PersistanceCategory> _categories;

        private Dictionary<PersistanceCategory, ObservableCollection<ITimestampItem>> _items;

        private IPersist<ItemTimestamp> _persist;

        private ITimestampItemFactory _timestampItemFactory;

        public PersistanceService(IPersist<ItemTimestamp> persist, ITimestampItemFactory timestampItemFactory)
        {
            _persist = persist;
            _timestampItemFactory = timestampItemFactory;
            _categories = new Dictionary<string, PersistanceCategory>();
            _items = new Dictionary<PersistanceCategory, ObservableCollection<ITimestampItem>>();
        }

        /// <summary>
        /// These keys are the same category objects held in the name map, because RegisterCategory
        /// fills both maps together.
        /// </summary>
        public IReadOnlyCollection<PersistanceCategory> Categories => _items.Keys;

        public bool RegisterCategory(string name, int maxRecentCount, int maxPopularCount)
        {
            // A repeated name is refused and leaves the existing category, its limits and its
            // items untouched.
            if (_categories.ContainsKey(name))
                return false;

            var category = new PersistanceCategory(name, maxRecentCount, maxPopularCount);

            _categories.Add(category.Name, category);

            // Entries the factory cannot map come back as null and are left out of the list; the
            // store keeps them.
            var collection = new ObservableCollection<ITimestampItem>(new List<ITimestampItem>(_persist.GetItems(name).Select(timestamp => _timestampItemFactory.Create(timestamp, name)).Where(c => c != null)));

            _items.Add(category, collection);

            return true;
        }

        /// <summary>
        /// Returns the live collection itself, not a copy, so items added later show in it.
        /// </summary>
        public IEnumerable<ITimestampItem> GetItems(string category)
        {
            if (!_categories.TryGetValue(category, out PersistanceCategory persistanceCategory))
                throw new InvalidOperationException();

            return _items[persistanceCategory];
        }

        public bool AddItem(string category, ITimestampItem item)
        {
            if (!_categories.TryGetValue(category, out PersistanceCategory persistanceCategory))
                return false;

            var collection = _items[persistanceCategory];

            AddOrUpdate(category, collection, item);

            return true;
        }

        public IEnumerable<ITimestampItem> GetPopularView(string category)
        {
            if (!_categories.TryGetValue(category, out PersistanceCategory persistanceCategory))
                throw new InvalidOperationException();

            var collection = _items[persistanceCategory];

            // Orders by hit count, highest first, and the filter passes an item when its index i
            // is below MaxPopularCount.
            return new FilteredCollectionView<ITimestampItem, uint>(collection, c => c.Timestamp.HitCount, ListSortDirection.Descending, (c, i) => i < persistanceCategory.MaxPopularCount);
        }

        public IEnumerable<ITimestampItem> GetRecentView(string category)
        {
            if (!_categories.TryGetValue(category, out PersistanceCategory persistanceCategory))
                throw new InvalidOperationException();

            var collection = _items[persistanceCategory];

            // Built the same way as the popular view, but ordered by last open time, newest first,
            // and cut at MaxRecentCount.
            return new FilteredCollectionView<ITimestampItem, DateTime>(collection, c => c.Timestamp.LastOpenTime, ListSortDirection.Descending, (c, i) => i < persistanceCategory.MaxRecentCount);
        }

        private void AddOrUpdate<T>(string category, ICollection<T> collection, T item) where T : ITimestampItem
        {
            // Items are matched with Equals, so the item type decides what counts as the same
            // entry; SingleOrDefault throws if the collection already holds two equal items.
            var entry = collection.SingleOrDefault(c => c.Equals(item));

            if (entry != null)
            {
                // A repeat keeps the stored entry in the list and gives it a timestamp from
                // ItemTimestamp.Update with the new open time. The passed item gets the same
                // timestamp, so both references show the same counts, and the store receives
                // UpdateItem rather than InsertItem.
                var updated = ItemTimestamp.Update(entry.Timestamp, item.Timestamp.LastOpenTime);

                entry.Timestamp = updated;
                item.Timestamp = updated;

                _persist.UpdateItem(category, updated);
                return;
            }

            // A new item is added to the list and inserted into the store with the timestamp it
            // arrived with.
            collection.Add(item);
            _persist.InsertItem(category, item.Timestamp);
        }
    }
}
