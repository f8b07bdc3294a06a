/*
 * Command aggregator whose Add overload also accepts undoable commands.
 */
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface IUndoableCommandAggregator : ICommandAggregator
  {
    void Add(IUndoableCommand command);
  }
}
