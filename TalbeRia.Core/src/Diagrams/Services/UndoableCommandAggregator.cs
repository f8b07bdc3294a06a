/*
 * Collects undoable commands into one named chain and gives the whole chain to the undo service on
 * Execute, which runs it and records it as one history entry.
 */
using System;

using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
    public class UndoableCommandAggregator : IUndoableCommandAggregator
    {
        public UndoableCommandAggregator(string name, IUndoRedoService undoService)
        {
            _command     = new UndoableCommandsChain(name);
            _undoService = undoService;
        }

        void ICommandAggregator.Add(IDiagramItemCommand command)
        {
            // Commands added through the base interface must be undoable; any other command
            // becomes null here and is rejected with ArgumentNullException.
            Add(command as IUndoableCommand);
        }

        public void Add(IUndoableCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            _command.Add(command);
        }

        public void Execute()
        {
            // The same chain instance is passed on every call, so calling Execute twice runs and
            // records it twice.
            _undoService.Execute(_command);
        }

        private UndoableCommandsChain _command;

        private IUndoRedoService _undoService;
    }
}
