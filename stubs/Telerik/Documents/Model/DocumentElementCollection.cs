// Stand-in for Telerik UI for WPF: the child lists of document elements (a document's
// Sections, a section's Blocks, a paragraph's Inlines). Adding an element makes the owner its
// parent; every change is reported as a change of the document's content.
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Documents.Model
{
	public class DocumentElementCollection<T> : IEnumerable<T> where T : DocumentElement
	{
		private readonly List<T> _items = new List<T>();
		private readonly DocumentElement _owner;

		internal DocumentElementCollection(DocumentElement owner)
		{
			_owner = owner;
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public T First
		{
			get { return _items.Count > 0 ? _items[0] : null; }
		}

		public void Add(T item)
		{
			Insert(_items.Count, item);
		}

		public void AddBefore(T existing, T item)
		{
			Insert(_items.IndexOf(existing), item);
		}

		public void AddAfter(T existing, T item)
		{
			Insert(_items.IndexOf(existing) + 1, item);
		}

		public void Remove(T item)
		{
			if (!_items.Remove(item))
				return;

			item.Parent = null;
			_owner.Document?.OnContentChanged();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void Insert(int index, T item)
		{
			_items.Insert(index, item);
			item.Parent = _owner;
			_owner.Document?.OnContentChanged();
		}
	}

	public class InlineCollection : DocumentElementCollection<Inline>
	{
		internal InlineCollection(Paragraph owner)
			: base(owner)
		{
		}
	}
}
