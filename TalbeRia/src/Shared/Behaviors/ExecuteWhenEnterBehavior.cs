/*
 * Runs a bindable ICommand when the Return key is pressed while the attached FrameworkElement gets
 * KeyDown. OnAttached subscribes the handler and OnDetaching removes it, so keys are watched only
 * while the behavior is attached. The command does not run inside the key event: it is queued on
 * the element's dispatcher and runs after the current event handling returns.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using TWL4qSa9t8FWMgik5O;

namespace TalbeRia.Shared.Behaviors {
    public class ExecuteWhenEnterBehavior : Behavior<FrameworkElement> {
        /// <summary>
        /// Registered with empty PropertyMetadata, so the value defaults to null and no change
        /// callback runs.
        /// </summary>
        public static readonly DependencyProperty CommandProperty;

        static ExecuteWhenEnterBehavior() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
            CommandProperty = DependencyProperty.Register(
                EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1940), typeof(ICommand), typeof(ExecuteWhenEnterBehavior), new PropertyMetadata());
        }

        public ExecuteWhenEnterBehavior() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
        }

        public ICommand Command { get { return (ICommand) GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
        }

        protected override void OnDetaching() {
            AssociatedObject.KeyDown -= OnKeyDown;
            base.OnDetaching();
        }

        private void OnKeyDown(object sender, KeyEventArgs eventArgs) {
            // Key.Enter and Key.Return are the same enum value, so either name matches. The event
            // is not marked handled, so it keeps routing to other handlers.
            if (eventArgs.Key == Key.Return) {
                InvokeCommand();
            }
        }

        private void InvokeCommand() {
            // Queued at DataBind priority, so work already queued at that priority or at a higher
            // one, such as Normal, runs first.
            AssociatedObject.Dispatcher.BeginInvoke(new Action(ExecuteCommand), DispatcherPriority.DataBind);
        }

        private void ExecuteCommand() {
            // With no command bound, nothing happens. CanExecute is not checked, and the parameter
            // is always null.
            Command?.Execute(null);
        }
    }
}
