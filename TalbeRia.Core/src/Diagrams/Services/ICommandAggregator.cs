/*
 * Collects diagram commands with Add and runs them together through Execute.
 */
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface ICommandAggregator
  {
    void Add(IDiagramItemCommand command);
    void Execute();
  }
}
