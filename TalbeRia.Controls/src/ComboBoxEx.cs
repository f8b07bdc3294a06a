/*
 * Extends the WPF combo box so that committing a selection runs a routed command. Pressing Return
 * or closing the drop-down pushes the SelectedItem binding to its source. The SourceUpdated event
 * that follows then executes Command, passing the matching ItemsSource element as the parameter.
 * Setting a command also subscribes to its CanExecuteChanged event, so the control's IsEnabled
 * tracks the command's state.
 */
using TalbeRia.Controls.Utils;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TalbeRia.Controls
{
    public class ComboBoxEx : ComboBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(RoutedCommand), typeof(ComboBoxEx), new PropertyMetadata(OnCommandChanged));


        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ComboBoxEx), new PropertyMetadata());

        public ComboBoxEx() : base()
        {
            // SourceUpdated is raised only for bindings that have NotifyOnSourceUpdated set.
            // Without that flag on the SelectedItem binding, the command never runs.
            Binding.AddSourceUpdatedHandler(this, OnSourceUpdated);
        }

        public RoutedCommand Command { get { return (RoutedCommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        public IInputElement CommandTarget { get { return (IInputElement)GetValue(CommandTargetProperty); } set { SetValue(CommandTargetProperty, value); } }


        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Return)
                UpdateTextBoxOnChange();
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            UpdateTextBoxOnChange();
        }

        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one, so a
        /// replaced command no longer toggles IsEnabled.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ComboBoxEx).UpdateCommand(e.OldValue as ICommand, e.NewValue as ICommand);
        }

        private void OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Source updates of any other bound property are ignored, as are all updates while no
            // command is set.
            if (e.Property != SelectedItemProperty || Command == null)
                return;

            var obj = GetSelectedItemAsUserType();
            Command.Execute(obj, CommandTarget);
        }

        /// <summary>
        /// Reads the element at SelectedIndex straight from ItemsSource, so the parameter is the
        /// caller's own item. Returns null when there is no ItemsSource or nothing is selected
        /// (index -1).
        /// </summary>
        private object GetSelectedItemAsUserType()
        {
            IEnumerable collection = ItemsSource;
            if (collection == null || SelectedIndex == -1)
                return null;
            return collection.Cast<object>().ElementAt(SelectedIndex);
        }

        private void UpdateCommand(ICommand oldValue, ICommand newValue)
        {
            if (oldValue != null)
                oldValue.CanExecuteChanged -= CommandCanExecuteChanged;
            if (newValue != null)
                newValue.CanExecuteChanged += CommandCanExecuteChanged;
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            // Evaluates the command with a null parameter, whereas Execute receives the selected
            // item.
            IsEnabled = CommandHelpers.CanExecuteCommandSource(Command, null, CommandTarget);
        }

        /// <summary>
        /// Forces the SelectedItem binding to write to its source. If there is no binding, nothing
        /// is written and no command runs.
        /// </summary>
        private void UpdateTextBoxOnChange()
        {
            var expr = GetBindingExpression(SelectedItemProperty);
            if (expr != null)
                expr.UpdateSource();
        }
    }
}
