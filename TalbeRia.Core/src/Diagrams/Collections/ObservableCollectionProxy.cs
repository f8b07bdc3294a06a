/*
 * Read-only view that maps each item of a source sequence through a conversion function. When the
 * source raises change events, the view raises them again with the items converted. Enumeration
 * converts lazily, so it always reflects the current source contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace TalbeRia.Core.Diagrams.Collections
{
	public class ObservableCollectionProxy<TOriginal, TDerived> : IEnumerable<TDerived>, INotifyCollectionChanged
	{
		private IEnumerable<TOriginal> _original;
		private Func<TOriginal, TDerived> _getDerivedFunc;
		private NotifyCollectionChangedEventHandler _eventHandler;

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { this._eventHandler += value; }
			remove { this._eventHandler -= value; }
		}

		public ObservableCollectionProxy(IEnumerable<TOriginal> original, Func<TOriginal, TDerived> getDerivedFunc)
		{
			this._original = original;
			// Only sources that announce their changes are watched; a plain enumerable still
			// enumerates but never raises events.
			if (this._original is INotifyCollectionChanged onoc)
				onoc.CollectionChanged += this.OriginalCollection_CollectionChanged;
			this._getDerivedFunc = getDerivedFunc;
		}

		/// <summary>
		/// The function runs again for every item on every pass; nothing is cached between passes.
		/// </summary>
		public IEnumerator<TDerived> GetEnumerator()
		{
			foreach (var o in this._original)
			yield return this._getDerivedFunc(o);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{ return this.GetEnumerator(); }

		private void OriginalCollection_CollectionChanged(object a, NotifyCollectionChangedEventArgs b)
		{
			// With no listeners attached, the source change is dropped before any item is
			// converted.
			if (this._eventHandler == null) return;

			NotifyCollectionChangedEventArgs evArgs = null;
			switch (b.Action)
			{
				case NotifyCollectionChangedAction.Add:
					evArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,TransformList(b.NewItems), b.NewStartingIndex);
					break;
				case NotifyCollectionChangedAction.Remove:
					// Remove is reported with a single converted item, not a list. TransformItem
					// yields the sole old item, or default when the list is null or holds other
					// than exactly one entry.
					evArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,(object)TransformItem(b.OldItems), b.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Replace:
					evArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,TransformList(b.NewItems), TransformList(b.OldItems));
					break;
				case NotifyCollectionChangedAction.Move:
					evArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move,TransformList(b.NewItems), b.NewStartingIndex,b.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Reset:
					evArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
					break;
			}
			this._eventHandler.Invoke(this, evArgs);
		}

		private IList TransformList(IList a)
		{
			if (a == null) return null;
			// Each entry is cast to TOriginal, converted and gathered into an array, which serves
			// as the IList the event arguments take. A null list stays null.
			return a.Cast<TOriginal>().Select(TransformItem).ToArray();
		}

		private TDerived TransformItem(IList a)
		{
			if (a == null || a.Count != 1) return default(TDerived);
			return this._getDerivedFunc((TOriginal) a[0]);
		}

		private TDerived TransformItem(TOriginal item) => this._getDerivedFunc(item);
	}
}
