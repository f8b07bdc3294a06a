/*
 * Keeps the control's logical children in step with its Items, adding or removing each item as a
 * logical child when the collection changes. Replace removes the old items before adding the new
 * ones. Reset clears every logical child and re-adds only the contents of ItemsSource. Move
 * changes no membership and falls through. The three public helpers do the per-item work and can
 * also be called directly.
 */
using System.Windows.Controls;
using System.Collections;
using System.Collections.Specialized;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	public class LogicalItemsControl : ItemsControl
	{
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (object addedItem in e.NewItems)
				{
					AddLogicalChild(addedItem);
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (object removedItem in e.OldItems)
				{
					RemoveLogicalChild(removedItem);
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Replace)
			{
				RemoveLogicalChildren(e.OldItems);
				AddLogicalChildren(e.NewItems);
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ClearLogicalChildren();
				if (ItemsSource != null)
				{
					AddLogicalChildren(ItemsSource);
				}
			}
		}

		public void ClearLogicalChildren()
		{
			IEnumerator enumerator = LogicalChildren;
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				RemoveLogicalChild(enumerator.Current);
			}
		}

		public void AddLogicalChildren(IEnumerable children)
		{
			foreach (object newLogicalChild in children)
			{
				AddLogicalChild(newLogicalChild);
			}
		}

		public void RemoveLogicalChildren(IEnumerable children)
		{
			foreach (object oldLogicalChild in children)
			{
				RemoveLogicalChild(oldLogicalChild);
			}
		}
	}
}
