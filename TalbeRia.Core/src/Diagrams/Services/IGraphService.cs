/*
 * Service that attaches to a graph controller.
 */
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface IGraphService
  {
    void Attach(IGraphController controller);
  }
}
