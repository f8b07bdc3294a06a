/*
 * Writes the graph, or only chosen layers, into a serialization context, and reads it back from a
 * deserialization context.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface ISerializationService : IGraphService
  {
    void Serialize(ISerializationContext context);

    void Serialize(ISerializationContext context, params IDiagramLayer[] layers);

    void Deserialize(IDeserializationContext context);
  }
}
