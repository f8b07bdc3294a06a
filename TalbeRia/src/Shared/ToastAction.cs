using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Prism.Interactivity.InteractionRequest;
using System.Runtime.InteropServices.WindowsRuntime;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Action used for a toast notification.
    /// </summary>
    public class ToastAction : TriggerAction<FrameworkElement> {
        /// <summary>
        /// Identifies the <see cref="DisplayTime"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayTimeProperty =
            DependencyProperty.Register(nameof(DisplayTime), typeof(TimeSpan) , typeof(ToastAction), new PropertyMetadata(TimeSpan.Zero));

        /// <summary>
        /// Application ID for this application's exclusive use when creating Toast
        /// notifications.
        /// </summary>
        private readonly string m_appID;

        /// <summary>
        /// List of active notifications.
        ///
        /// Each element contains the <see cref="ToastNotification"/> instance, the
        /// <see cref="InteractionRequestedEventArgs"/> instance related to the
        /// interaction request and the toast ID.
        /// </summary>
        private readonly Lazy<List<ActiveNotification>> m_notifications;

        /// <summary>
        /// Creates a new <see cref="ToastAction"/> instance.
        /// </summary>
        public ToastAction()
        {
            // Read once per action instance; every toast this action shows goes to the notifier
            // registered under this ID.
            this.m_appID = ConfigurationManager.AppSettings["AppUserModelID"];
            this.m_notifications = new Lazy<List<ActiveNotification>>();
        }

        /// <summary>
        /// Amount of time the toast will be displayed. Default value is <see langword="0"/>,
        /// which means the toast will be displayed indefinitely.
        /// </summary>
        public TimeSpan DisplayTime {
            get { return (TimeSpan)this.GetValue(DisplayTimeProperty); }
            set { this.SetValue(DisplayTimeProperty, value); }
        }

        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">
        /// The parameter to the action. If the action does not require a parameter,
        /// the parameter may be set to a <see langword="null"/> reference.
        /// </param>
        protected override void Invoke(object parameter)
        {
            if (!(parameter is InteractionRequestedEventArgs confRequest))
            {
                return;
            }

            // Creates a toast notification using the toast manager
            var cID = Guid.NewGuid().ToString();
            // The GUID is written into the toast XML so a later activation can be matched back to
            // this request by its ID as well as by instance.
            var toastNotification = this.CreateToastNotification(confRequest.Context, cID);

            // Add to the notification list
            this.m_notifications.Value.Add(new ActiveNotification(toastNotification, confRequest, cID));

            // Attach event handlers
            this.AttachEvents(toastNotification);

            // Sets the expiration time
            if (this.DisplayTime != TimeSpan.Zero)
            {
                // Expiry is measured from the local clock at the time of invocation; with a zero
                // display time no expiration is set.
                toastNotification.ExpirationTime = new DateTimeOffset(DateTime.Now.Add(this.DisplayTime));
            }

            // If showing fails, the toast is dismissed as when it fails to display, so the
            // callback still runs.
            try
            {
                // Sends the toast notification
                ToastNotificationManager.CreateToastNotifier(this.m_appID).Show(toastNotification);
            }
            catch (Exception)
            {
                this.DismissToast(toastNotification, false, null);
            }
        }

        /// <summary>
        /// Creates the toast notification for the given interaction request context.
        /// </summary>
        /// <param name="context">Context notification.</param>
        /// <param name="toastId">ID embedded on toast notification ID.</param>
        /// <returns>The notification.</returns>
        private ToastNotification CreateToastNotification(INotification context, string toastId)
        {
            // ToastText02 has two text elements: the first holds the title and the second holds
            // the content.
            var toastTemplate = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText02);

            var textNodes = toastTemplate.GetElementsByTagName("text");
            textNodes[0].AppendChild(toastTemplate.CreateTextNode(context.Title));
            // A null content gives a null text node value rather than throwing.
            textNodes[1].AppendChild(toastTemplate.CreateTextNode(context.Content?.ToString()));

            var toastNode = toastTemplate.CreateAttribute("launch");
            toastNode.Value = toastId;
            // The ID goes into the launch attribute of the toast element, which activation hands
            // back as its arguments.
            toastTemplate.GetElementsByTagName("toast")[0].Attributes.SetNamedItem(toastNode);

            return new ToastNotification(toastTemplate);
        }

        /// <summary>
        /// Add event handlers to the given notification.
        /// </summary>
        /// <param name="notification">Notification.</param>
        private void AttachEvents(ToastNotification notification)
        {
            notification.Activated += this.Activated;
            notification.Dismissed += this.Dismissed;
            notification.Failed += this.Failed;
        }

        /// <summary>
        /// Remove event handlers from the given notification.
        /// </summary>
        /// <param name="notification">Notification.</param>
        private void DetachEvents(ToastNotification notification)
        {
            notification.Activated -= this.Activated;
            notification.Dismissed -= this.Dismissed;
            notification.Failed -= this.Failed;
        }

        /// <summary>
        /// Event handler executed when the user click/tap the toast
        /// notification or one of its buttons.
        /// </summary>
        /// <param name="notification">Raising notification.</param>
        /// <param name="eventArgs">Arguments of the event (including the buttons clicked).</param>
        private void Activated(ToastNotification notification, object eventArgs)
        {
            // Activation arguments are used as the callback name. DismissToast matches them
            // against the stored toast IDs, so they match only when they equal a generated GUID.
            var response = (eventArgs as ToastActivatedEventArgs).Arguments;

            this.DismissToast(notification, true, response);
        }

        /// <summary>
        /// Event handler executed when the user dismisses the toast notification.
        /// </summary>
        /// <param name="notification">Raising notification.</param>
        /// <param name="eventArgs">Arguments of the event.</param>
        private void Dismissed(ToastNotification notification, ToastDismissedEventArgs eventArgs)
        {
            // A dismissal counts as not confirmed. The request is still completed, so the caller's
            // callback always runs.
            this.DismissToast(notification, false, null);
        }

        /// <summary>
        /// Event handler executed when the toast notification fails to display.
        /// </summary>
        /// <param name="notification">Raising notification.</param>
        /// <param name="eventArgs">Arguments of the event.</param>
        private void Failed(ToastNotification notification, ToastFailedEventArgs eventArgs)
        {
            // A failed display is treated like a dismissal, so the request does not wait forever.
            this.DismissToast(notification, false, null);
        }

        /// <summary>
        /// Dismiss the given toast notification.
        /// </summary>
        /// <param name="notification">Toast to be dismissed.</param>
        /// <param name="confirmation">Confirmation of the message.</param>
        /// <param name="callbackName">Name of the identifier of the dismissed action.</param>
        private void DismissToast(ToastNotification notification, bool confirmation, string callbackName)
        {
            // SingleOrDefault throws if more than one entry matches, for example one by instance
            // and another by ID.
            var notif = this.m_notifications.Value.SingleOrDefault(c => c.Notification.Equals(notification)
                                                                        || c.ToastId == callbackName);

            // Remove event handlers
            this.DetachEvents(notif?.Notification ?? notification);

            if (notif == null)
            {
                // Notification not found on the list
                // Probably was fired by a previous execution of the application
                return;
            }

            // Close dialog
            this.Dispatcher.Invoke(() =>
            {
                var confRequest = notif.InteractionRequestedEventArgs;

                if (confRequest.Context is IConfirmation confirmationResult)
                {
                    // Only IConfirmation contexts carry a result; a plain notification just gets
                    // its callback.
                    confirmationResult.Confirmed = confirmation;
                }

                // Remove element from the list
                this.m_notifications.Value.Remove(notif);

                // Invoke the callback
                confRequest.Callback();
            });
        }

        /// <summary>
        /// Active notification with its interaction request and toast ID.
        /// </summary>
        private class ActiveNotification
        {
            /// <summary>
            /// Creates a new <see cref="ActiveNotification"/> instance.
            /// </summary>
            /// <param name="notification">Toast notification.</param>
            /// <param name="interactionRequestedEventArgs">Arguments of the interaction request.</param>
            /// <param name="toastId">Toast ID.</param>
            public ActiveNotification(ToastNotification notification,
                                      InteractionRequestedEventArgs interactionRequestedEventArgs,
                                      string toastId)
            {
                this.Notification = notification;
                this.InteractionRequestedEventArgs = interactionRequestedEventArgs;
                this.ToastId = toastId;
            }

            /// <summary>
            /// Gets the toast notification.
            /// </summary>
            public ToastNotification Notification { get; }

            /// <summary>
            /// Gets the arguments of the interaction request.
            /// </summary>
            public InteractionRequestedEventArgs InteractionRequestedEventArgs { get; }

            /// <summary>
            /// Gets the toast ID.
            /// </summary>
            public string ToastId { get; }
        }
    }
}
