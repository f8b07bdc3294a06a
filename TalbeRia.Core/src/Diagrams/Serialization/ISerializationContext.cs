/*
 * Serialization order: Begin the graph, then per layer BeginLayer, SerializeItem for each item,
 * EndLayer, then End.
 */
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Serialization
{
  public interface ISerializationContext
  {
    void Begin(IGraphController graph);
    
    void BeginLayer(IDiagramLayer layer);
    void SerializeItem(ISerializable item);
    void EndLayer(IDiagramLayer layer);

    void End(IGraphController graph);
  }
}
