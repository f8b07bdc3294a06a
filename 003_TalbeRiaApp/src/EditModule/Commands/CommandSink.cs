using System;
using System.Collections.Generic;
using System.Windows.Input;
using TalbeRia.Infrastructure.Commands;

namespace TalbeRia.App.EditModule.Commands
{
    /// <summary>
    /// The commands a view model handles for its view, each with what runs it and what says
    /// whether it can run now. A command that was never registered is left unhandled, so it keeps
    /// routing to the next handler.
    /// </summary>
    public class CommandSink : ICommandSink
    {
        private readonly Dictionary<ICommand, Func<object, bool>> _canExecuteHandlers = new Dictionary<ICommand, Func<object, bool>>();

        private readonly Dictionary<ICommand, Action<object>> _executeHandlers = new Dictionary<ICommand, Action<object>>();

        /// <summary>
        /// Registers a command that can always run.
        /// </summary>
        public void RegisterCommand(ICommand command, Action<object> execute)
        {
            RegisterCommand(command, null, execute);
        }

        /// <summary>
        /// Registers a command; registering it again replaces its handlers.
        /// </summary>
        public void RegisterCommand(ICommand command, Func<object, bool> canExecute, Action<object> execute)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));

            _canExecuteHandlers[command] = canExecute;
            _executeHandlers[command] = execute;
        }

        public bool CanExecuteCommand(ICommand command, object parameter, out bool handled)
        {
            handled = command != null && _executeHandlers.ContainsKey(command);
            if (!handled)
                return false;

            var canExecute = _canExecuteHandlers[command];
            return canExecute == null || canExecute(parameter);
        }

        public void ExecuteCommand(ICommand command, object parameter, out bool handled)
        {
            Action<object> execute = null;
            handled = command != null && _executeHandlers.TryGetValue(command, out execute);
            if (handled)
                execute(parameter);
        }
    }
}
