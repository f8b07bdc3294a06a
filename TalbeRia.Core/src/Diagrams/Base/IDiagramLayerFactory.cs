/*
 * Creates diagram layers with or without an explicit ID and has a Reset method.
 */
namespace TalbeRia.Core.Diagrams.Base
{
  public interface IDiagramLayerFactory
  {
    void Reset();

    IDiagramLayer Create();

    IDiagramLayer Create(int id);
  }
}
