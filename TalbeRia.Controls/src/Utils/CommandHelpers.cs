/*
 * Checks and runs an ICommand against an explicit input target, sending RoutedCommand instances
 * through that target so the command bindings along its route decide.
 */
using System.Windows;
using System.Windows.Input;

namespace TalbeRia.Controls.Utils
{
    public static class CommandHelpers
    {
        public static bool CanExecuteCommandSource(ICommand command, object parameter, IInputElement target)
        {
            if (command == null)
                return false;
            // Plain commands ignore the target because ICommand has no notion of one.
            return command is RoutedCommand command1 ? command1.CanExecute(parameter, target) : command.CanExecute(parameter);
        }

        public static void ExecuteCommand(ICommand command, object parameter, IInputElement target)
        {
            if (command is RoutedCommand command1)
            {
                if (!command1.CanExecute(parameter, target))
                    return;
                command1.Execute(parameter, target);
            }
            else
            {
                // A null command reaches this branch because null never matches the RoutedCommand
                // pattern, and it is ignored just like a command that refuses execution.
                if (command == null || !command.CanExecute(parameter))
                    return;
                command.Execute(parameter);
            }
        }
    }
}
