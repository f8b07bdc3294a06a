/*
 * Keeps each registered command's handlers in two dictionaries keyed by the command. Registration
 * writes both dictionaries together. Both query methods report a command as handled exactly when
 * it was registered, so other sinks can take every other command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace TalbeRia.Infrastructure.Commands
{
	/// <summary>
	/// An <see cref="ICommandSink"/> that handles the commands registered with it and leaves every
	/// other command unhandled.
	/// </summary>
	public class CommandSink : ICommandSink
	{
		/// <summary>
		/// A null value here means the command can always execute.
		/// </summary>
		private readonly Dictionary<ICommand, Func<object, bool>> _canExecute = new Dictionary<ICommand, Func<object, bool>>();
		private readonly Dictionary<ICommand, Action<object>> _execute = new Dictionary<ICommand, Action<object>>();

		/// <summary>
		/// Registers a command that can always execute.
		/// </summary>
		public void RegisterCommand(ICommand command, Action<object> execute)
		{
			RegisterCommand(command, null, execute);
		}

		public void RegisterCommand(ICommand command, Func<object, bool> canExecute, Action<object> execute)
		{
			if (command == null)
				throw new ArgumentNullException(nameof(command));

			if (execute == null)
				throw new ArgumentNullException(nameof(execute));

			// Registering the same command again replaces both of its earlier handlers.
			_canExecute[command] = canExecute;
			_execute[command] = execute;
		}

		public bool CanExecuteCommand(ICommand command, object parameter, out bool handled)
		{
			handled = _execute.ContainsKey(command);

			if (!handled)
				return false;

			// A command registered through the two-argument overload has a null predicate here, so
			// this returns true.
			return _canExecute[command]?.Invoke(parameter) ?? true;
		}

		public void ExecuteCommand(ICommand command, object parameter, out bool handled)
		{
			// For an unregistered command, handled is false and execute is null, so nothing runs.
			handled = _execute.TryGetValue(command, out var execute);

			execute?.Invoke(parameter);
		}
	}
}
