/*
 * Sorted layer list that forwards change notifications from its inner item store and picks the
 * topmost usable layer.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Collections
{
	public class DiagramLayerCollection : BinarySortedList<IDiagramLayer>, IReadOnlyDiagramLayerCollection, IEnumerable<ILogicalItem>
	{
		/// <summary>
		/// Handlers attach straight to the inner items object, which is expected to implement
		/// INotifyCollectionChanged.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{ (this.items as INotifyCollectionChanged).CollectionChanged += value; }
			remove
			{ (this.items as INotifyCollectionChanged).CollectionChanged -= value; }
		}
		
		public IDiagramLayer TopLayer
		{
			get
			{
				if (this.Items.Count == 0) return null;
				// In sorted order, the last layer that is both active and enabled counts as the
				// top. The result is null when no layer qualifies.
				return this.Items.LastOrDefault(c => c.IsActive && c.IsEnabled);
			}
		}

		IEnumerator<ILogicalItem> IEnumerable<ILogicalItem>.GetEnumerator()
		{ return GetEnumerator(); }
	}
}
