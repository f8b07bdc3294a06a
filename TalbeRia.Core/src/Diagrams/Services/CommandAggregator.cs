/*
 * Collects diagram item commands into a single chain and runs that chain on Execute, without
 * recording anything in undo history.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;

namespace TalbeRia.Core.Diagrams.Services
{
    public class CommandAggregator : ICommandAggregator
    {
        public CommandAggregator()
        {
            _command = new DiagramItemCommandChain();
        }

        public void Add(IDiagramItemCommand command)
        {
            _command.Add(command);
        }

        public void Execute()
        {
            _command.Execute();
        }

        /// <summary>
        /// The chain is created once per aggregator and never reset, so calling Execute again
        /// reruns every command added so far.
        /// </summary>
        private DiagramItemCommandChain _command;
    }
}
