/*
 * A base view model for dialog content shown through a Prism interaction request. Prism hands the
 * request in through Notification and supplies FinishInteraction to close the dialog. OkCommand
 * runs OnFinishInteraction, which lets subclasses veto the close through CanFinishInteraction and
 * do last work in BeforeFinishInteraction.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace TalbeRia.Shared
{
    public abstract class NotificationViewModelBase<T> : BindableBase, IInteractionRequestAware
        where T : IConfirmation
    {
        protected T request;
        private ICommand _okCommand;

        public NotificationViewModelBase()
        {
            _okCommand = new DelegateCommand(OnFinishInteraction);
        }

        public Action FinishInteraction { get; set; }

        public ICommand OkCommand => _okCommand;

        public T Request => request;

        public INotification Notification
        {
            get => request;
            // A notification that is not a T is silently ignored, and the previous request stays.
            set
            {
                if (value is T)
                {
                    request = (T) value;
                    RaisePropertyChanged("Request");
                    // The Request change is raised before the hook runs, so bindings already point
                    // at the new request when subclasses react.
                    OnRequestChanged(request);
                }
            }
        }

        private void OnFinishInteraction()
        {
            if (request != null)
            {
                // Confirmed is set before the check and cleared again if the finish is
                // refused.
                request.Confirmed = true;
                // Because Confirmed is already true here, CanFinishInteraction and
                // BeforeFinishInteraction both see the request as confirmed.
                if (!CanFinishInteraction(request))
                {
                    request.Confirmed = false;
                    return;
                }
                BeforeFinishInteraction(request);
            }

            // This also runs when no request was set, and then closes without touching any flags.
            FinishInteraction();
        }

        protected virtual void BeforeFinishInteraction(T request)
        {
        }

        protected virtual void OnRequestChanged(T newNotification)
        {
        }

        protected virtual bool CanFinishInteraction(T request)
        {
            return true;
        }
    }
}
