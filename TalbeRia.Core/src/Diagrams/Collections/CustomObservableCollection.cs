/*
 * Adds a batch of items with one Add notification instead of one per item. It does this by muting
 * OnCollectionChanged while the items are inserted one at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Collections
{
	public class CustomObservableCollection<T> : ObservableCollection<T>
	{
		private bool _suppressNotification = false;

		public void AddRange(IEnumerable<T> range)
		{
			this._suppressNotification = true;

			var items = range.ToArray();
			foreach (var i in items)
			{
				base.Add(i);
			}

			this._suppressNotification = false;

			// The array built above is passed, so the single event lists every item added in the
			// batch.
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items));
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this._suppressNotification) return;

			base.OnCollectionChanged(e);
		}
	}
}
