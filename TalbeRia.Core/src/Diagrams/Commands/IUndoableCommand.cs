/*
 * Command that can also reverse its effect through Undo.
 */
namespace TalbeRia.Core.Diagrams.Commands
{
  public interface IUndoableCommand : IDiagramItemCommand
  {
    void Undo();
  }
}
