/*
 * Node in the diagram's logical tree: it knows its graph, parent and children, and receives
 * DiagramMessage objects.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface ILogicalItem
  {
    IGraphController Graph { get; set; }
    ILogicalItem Parent { get; set; }
    IReadOnlyCollection<ILogicalItem> Children { get; }

    void ReceiveMessage(DiagramMessage message);
  }
}
