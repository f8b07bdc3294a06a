/*
 * Notification whose Done method raises OnDone, letting a running process signal its end.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class ProcessNotification : Notification
    {
        public event Action OnDone;
        public void Done()
        {
            OnDone?.Invoke();
        }
    }
}
