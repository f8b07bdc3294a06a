/*
 * Holds at most one undoable command and passes it to the undo service on Execute, which records
 * that command directly without wrapping it in a chain.
 */
using System;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
    public class UndoableSingleCommandAggregator : IUndoableCommandAggregator
    {
        public UndoableSingleCommandAggregator(IUndoRedoService undoService)
        {
            _undoService = undoService;
        }

        void ICommandAggregator.Add(IDiagramItemCommand command)
        {
            // A command that is not undoable becomes null here and is rejected by the null check
            // in Add.
            Add(command as IUndoableCommand);
        }

        public void Add(IUndoableCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A second Add throws even after Execute has run, because the field is never reset.
            if (_command != null)
            {
                throw new InvalidOperationException("Instance of UndoableCommand is already defined.");
            }

            _command = command;
        }

        public void Execute()
        {
            if (_command == null)
            {
                // Calling Execute with no command added does nothing and records nothing.
                return;
            }

            _undoService.Execute(_command);
        }

        private IUndoableCommand _command;

        private IUndoRedoService _undoService;
    }
}
