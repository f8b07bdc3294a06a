/*
 * Runs, records, removes, undoes and redoes undoable commands, with CanUndo and CanRedo flags,
 * silent undo and redo variants, and Clear.
 */
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
  public interface IUndoRedoService : IGraphService
  {
    bool CanUndo { get; }
    bool CanRedo { get; }
    
    void Execute(IUndoableCommand command);
    void Add(IUndoableCommand command);
    void Remove(IUndoableCommand command);
    void Undo();
    void Redo();
    void UndoSilent();
    void RedoSilent();
    void Clear();
  }
}
