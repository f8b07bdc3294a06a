/*
 * Deserialization steps: Begin with the graph, read layers and each layer's items, then End with
 * the graph.
 */
using System.Collections.Generic;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Serialization
{
  public interface IDeserializationContext
  {
    void Begin(IGraphController graph);
    
    IEnumerable<IDiagramLayer> GetLayers();
    IEnumerable<IDiagramItem> GetItems(IDiagramLayer layer);

    void End(IGraphController graph);
  }
}
