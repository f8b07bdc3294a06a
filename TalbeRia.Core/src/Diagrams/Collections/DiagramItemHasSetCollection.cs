/*
 * Set of diagram items that holds no duplicates under the set's equality and can also be read as
 * logical items. The logical enumerator is the set's own enumerator, cast to the logical type.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Collections
{
     public class DiagramItemHasSetCollection : HashSet<IDiagramItem>,IReadOnlyCollection<ILogicalItem>
     {
          public DiagramItemHasSetCollection()
          {
          }

          public DiagramItemHasSetCollection(IEnumerable<IDiagramItem> items) : base(items)
          {
          }
          IEnumerator<ILogicalItem> IEnumerable<ILogicalItem>.GetEnumerator()
          { return (IEnumerator<ILogicalItem>)this.GetEnumerator(); }
     }
}
