/*
 * Named diagram command that is run through Execute.
 */
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Core.Diagrams.Commands
{
  public interface IDiagramItemCommand
  {
    string Name { get; }

    void Execute();
  }
}
