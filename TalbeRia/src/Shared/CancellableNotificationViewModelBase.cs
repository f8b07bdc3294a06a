using System.Windows.Input;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Abstract class for the ViewModels that want the possibility to cancel a request.
    /// </summary>
    /// <typeparam name="T">Type of notification this ViewModel resolves.</typeparam>
    public abstract class CancellableNotificationViewModelBase<T>: NotificationViewModelBase<T>
        where T : IConfirmation
    {
        /// <summary>
        /// Delegate to work as a cancel command.
        /// </summary>
        private DelegateCommand cancelCommand;

        /// <summary>
        /// Initializes an instance of the <see cref="CancellableNotificationViewModelBase{T}"/> class.
        /// </summary>
        public CancellableNotificationViewModelBase()
        {
            this.cancelCommand = new DelegateCommand(this.Cancel);
        }

        /// <summary>
        /// Gets the command to cancel the request.
        /// </summary>
        public ICommand CancelCommand => this.cancelCommand;

        /// <summary>
        /// Method called by the <see cref="CancelCommand"/>.
        /// </summary>
        private void Cancel()
        {
            if (this.request != null)
            {
                // The request is marked as not confirmed before the checks, so it stays false even
                // if finishing is then refused.
                this.request.Confirmed = false;

                // A derived class can veto the cancel; the dialog then stays open.
                if (!this.CanFinishInteraction(this.request))
                {
                    return;
                }

                this.BeforeFinishInteraction(this.request);
            }

            // Without a request, the interaction is finished directly, with no checks or
            // pre-finish step.
            this.FinishInteraction();
        }
    }
}
