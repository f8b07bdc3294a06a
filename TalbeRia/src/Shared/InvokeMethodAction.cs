/*
 * A trigger action that raises its Method event, passing the trigger parameter as EventArgs, or
 * null when the parameter isn't an EventArgs.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace TalbeRia.Shared
{
    public class InvokeMethodAction : TriggerAction<FrameworkElement>
    {
        public event EventHandler Method;

        protected override void Invoke(object parameter)
        {
            Method?.Invoke(this, parameter as EventArgs);
        }
    }
}
