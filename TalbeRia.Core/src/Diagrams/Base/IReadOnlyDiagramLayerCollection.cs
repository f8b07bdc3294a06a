/*
 * Read-only collection of diagram layers that also exposes the top layer.
 */
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IReadOnlyDiagramLayerCollection :  IReadOnlyCollection<IDiagramLayer>
  {
    IDiagramLayer TopLayer { get; }
  }
}
