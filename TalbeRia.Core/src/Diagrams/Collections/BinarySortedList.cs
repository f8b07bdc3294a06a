using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalbeRia.Core.Diagrams.Collections
{
	/// <summary>
	/// Keeps its items in ascending order: each Add inserts at the place a binary search finds.
	/// The inner list raises CollectionChanged.
	/// </summary>
	public class BinarySortedList<T> : IReadOnlyCollection<T> where T : System.IComparable<T>
	{
		protected readonly ObservableCollection<T> items = new ObservableCollection<T>();

		public IReadOnlyList<T> Items => this.items;

		public int Count => this.items.Count;

		public void Add(T item)
		{
			var index = this.items.BinarySearch(item);
			this.items.Insert(index < 0 ? ~index : index, item);
		}

		public bool Remove(T item) => this.items.Remove(item);

		public void Clear() => this.items.Clear();

		public IEnumerator<T> GetEnumerator() => this.items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
	}
}
