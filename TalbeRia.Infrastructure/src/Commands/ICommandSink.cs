using System.Windows.Input;

namespace TalbeRia.Infrastructure.Commands
{
    /// <summary>
    /// Interface for UI elements that a <see cref="BindableCommand"/> can
    /// query if a bound command is available or not.
    /// </summary>
    public interface ICommandSink
    {
        /// <summary>
        /// Called by <see cref="BindableCommand"/> to check if the specified command
        /// and parameter are handled by this instance (the UI element defines the context).
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="parameter">Parameter value.</param>
        /// <param name="handled">
        /// <c>true</c>, if this instance handled the command; otherwise <c>false</c>,
        /// if the command couldn't be executed here.
        /// </param>
        /// <returns></returns>
        bool CanExecuteCommand(ICommand command, object parameter, out bool handled);

        /// <summary>
        /// Called by <see cref="BindableCommand"/> to execute a command in the context
        /// of this UI element.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="parameter">Parameter value.</param>
        /// <param name="handled">
        /// <c>true</c>, if this instance handled the command; otherwise <c>false</c>,
        /// if the command couldn't be executed here.
        /// </param>
        void ExecuteCommand(ICommand command, object parameter, out bool handled);
    }
}
