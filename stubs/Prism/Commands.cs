// Stand-in for Prism's commands (Prism.Commands), written from this project's callers: a
// command runs a delegate, asks another whether it can run, and tells its command sources when
// that answer may have changed, on the thread that created the command.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;
using Prism.Mvvm;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext synchronizationContext;

        protected DelegateCommandBase()
        {
            synchronizationContext = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises CanExecuteChanged, posted to the creating thread when called from another one.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the property read by the expression, such as
        /// () => SelectedItem, changes on the object that owns it.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            var member = PropertySupport.ExtractMember(propertyExpression);
            var owner = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            if (owner is INotifyPropertyChanged notifier)
            {
                var name = member.Member.Name;
                notifier.PropertyChanged += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    {
                        RaiseCanExecuteChanged();
                    }
                };
            }

            return this;
        }

        protected override void Execute(object parameter)
        {
            executeMethod();
        }

        protected override bool CanExecute(object parameter)
        {
            return canExecuteMethod();
        }
    }

    /// <summary>
    /// A command whose delegates take the command parameter as a T; a null parameter gives the
    /// default of T.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        protected override void Execute(object parameter)
        {
            executeMethod(parameter == null ? default : (T)parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            return canExecuteMethod(parameter == null ? default : (T)parameter);
        }
    }
}
