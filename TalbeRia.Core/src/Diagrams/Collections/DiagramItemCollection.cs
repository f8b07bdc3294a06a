/*
 * Observable list of diagram items that can also be enumerated as logical items, reusing its own
 * enumerator for that view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Collections
{
	public class DiagramItemCollection : ObservableCollection<IDiagramItem>, IReadOnlyCollection<ILogicalItem>
	{
		IEnumerator<ILogicalItem> IEnumerable<ILogicalItem>.GetEnumerator()
		{ return this.GetEnumerator(); }
	}
}
