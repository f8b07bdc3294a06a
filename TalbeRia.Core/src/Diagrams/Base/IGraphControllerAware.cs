/*
 * Callbacks an object receives when attached to or detached from a graph controller.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Base
{
  public interface IGraphControllerAware
  {
    void AttachedToGraph(IGraphController controller);

    void DettachedFromGraph(IGraphController controller);
  }
}
