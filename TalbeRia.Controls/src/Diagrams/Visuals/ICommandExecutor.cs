using System.Windows.Input;
using TalbeRia.Core.Diagrams.Services;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Defines a type able to execute a command.
    /// </summary>
    public interface ICommandExecutor
    {
        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameter">The command parameter.</param>
        /// <param name="aggregator">The command aggregator.</param>
        void ExecuteCommand(ICommand command, object parameter, ICommandAggregator aggregator);
    }
}
