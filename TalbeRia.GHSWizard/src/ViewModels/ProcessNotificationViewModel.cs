/*
 * Backs the progress dialog. When the interaction request assigns a ProcessNotification, the view
 * model subscribes to its OnDone event, and a later Done call invokes FinishInteraction to close
 * the dialog. Replacing the notification moves the subscription from the old one to the new one.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class ProcessNotificationViewModel : BindableBase, IInteractionRequestAware
    {
        private ProcessNotification processNotification;
        private Action finishInteraction;

        public Action FinishInteraction
        {
            get { return finishInteraction; }
            set { finishInteraction = value; }
        }
        public INotification Notification
        {
            get { return processNotification; }
            set
            {
                var oldrequest = processNotification;
                // A notification of any other type becomes null here, so no OnDone subscription is
                // made.
                processNotification = value as ProcessNotification;
                RaisePropertyChanged("Notification");
                OnRequestChanged(oldrequest, processNotification);
            }
        }

        protected virtual void OnRequestChanged(ProcessNotification oldRequest, ProcessNotification newRequest)
        {
            if (oldRequest != null)
                oldRequest.OnDone -= NotificationProcessFinished;
            if (newRequest != null)
                newRequest.OnDone += NotificationProcessFinished;
        }

        private void NotificationProcessFinished()
        {
            this.FinishInteraction();
        }
    }
}
