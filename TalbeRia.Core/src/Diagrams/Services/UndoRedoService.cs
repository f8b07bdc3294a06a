/*
 * Keeps undo and redo history as two linked lists used as stacks, with the most recent command at
 * the front of each. Executing or adding a command pushes it onto the undo stack and clears the
 * redo stack. Undo moves the front command to the redo stack, and Redo moves it back. The silent
 * variants move a command between the stacks without calling Undo or Execute on it.
 */
using System.Collections.Generic;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
    public class UndoRedoService : IUndoRedoService
    {
        public UndoRedoService()
        {
            _undo = new LinkedList<IUndoableCommand>();
            _redo = new LinkedList<IUndoableCommand>();
        }

        public bool CanUndo
        {
            get { return _undo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redo.Count > 0; }
        }

        public void Attach(IGraphController controller)
        {
        }

        public void Execute(IUndoableCommand command)
        {
            AddAndExecuteCommand(command, true);
        }

        public void Add(IUndoableCommand command)
        {
            AddAndExecuteCommand(command, false);
        }

        public void Remove(IUndoableCommand command)
        {
            // Only the first matching occurrence in each list is removed, and a command that is
            // absent from a list is ignored.
            _undo.Remove(command);
            _redo.Remove(command);
        }

        public void Redo()
        {
            ExecuteRedoCommand();
        }

        public void Undo()
        {
            RedoUndoCommand();
        }

        public void UndoSilent()
        {
            RedoUndoCommand(false);
        }

        public void RedoSilent()
        {
            ExecuteRedoCommand(false);
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }

        private void AddAndExecuteCommand(IUndoableCommand command, bool justExecute)
        {
            // A new command discards the redo branch: after undoing A and then executing B, A can
            // no longer be redone.
            _redo.Clear();
            if (justExecute)
            {
                command.Execute();
            }
            // If Execute throws, the command is not recorded, but the redo history has already
            // been cleared.
            _undo.AddFirst(command);
        }

        private void ExecuteRedoCommand(bool justExecute = true)
        {
            // 取り消して再度実行するコマンドがない場合は
            // 関数を抜けます
            if (_redo.Count == 0)
            {
                return;
            }

            // _redoリストの先頭から取り消して再度実行する
            // コマンドを取得し，_redoリストから取り除く
            var command = _redo.First.Value;
            _redo.RemoveFirst();

            // 取得した取り消して再度実行するコマンドを
            // 実行し，_undoリストの先頭に挿入する
            if (justExecute)
            {
                command.Execute();
            }
            _undo.AddFirst(command);
        }

        /// <summary>
        ///  直前の操作を取り消します。
        /// </summary>
        /// <remarks>
        /// 操作の取り消しは、_undoスタックの先頭から取り出す形で実行されます。
        /// 取り出した取り消しコマンドを実行したあと、_redoスタックの先頭に挿入します。
        /// </remarks>
        private void RedoUndoCommand(bool justExecute = true)
        {
            // 取り消すコマンドがない場合は関数を抜けます
            if (_undo.Count == 0)
            {
                return;
            }

            // _undoリストの先頭から
            // 取り消すコマンドを取得し，_undoリストから取り除く
            var undoCommand = _undo.First.Value;
            _undo.RemoveFirst();

            // 取得した取り消すコマンドを取り消し，_redoリストの先頭に挿入する
            if (justExecute)
            {
                undoCommand.Undo();
            }
            _redo.AddFirst(undoCommand);
        }

        /// <summary>
        /// The front of this list is the command that the next Undo will reverse.
        /// </summary>
        private LinkedList<IUndoableCommand> _undo;

        private LinkedList<IUndoableCommand> _redo;
    }
}
