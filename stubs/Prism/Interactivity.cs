// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest) and its
// popup action (Prism.Interactivity), written from this project's callers: a view model raises
// a request with a notification and a callback; a trigger in the view hears the Raised event
// and its actions show something, write the answer into the notification and run the callback.
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; }

        public Action Callback { get; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, _ => { });
        }

        /// <summary>
        /// The callback runs when the view has finished with the request, given the same context.
        /// </summary>
        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }

    /// <summary>
    /// A view, or the view model behind it, shown for a request: it gets the notification and an
    /// action that closes it.
    /// </summary>
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }

        Action FinishInteraction { get; set; }
    }

    /// <summary>
    /// Fires on the Raised event of the request it is bound to.
    /// </summary>
    public class InteractionRequestTrigger : System.Windows.Interactivity.EventTrigger
    {
        protected override string GetEventName()
        {
            return nameof(IInteractionRequest.Raised);
        }
    }
}

namespace Prism.Interactivity
{
    using Prism.Interactivity.InteractionRequest;

    /// <summary>
    /// Shows WindowContent in a window for each request, titled with the notification's title.
    /// Content that is, or whose DataContext is, IInteractionRequestAware gets the notification
    /// and closes the window through FinishInteraction; the request's callback runs once the
    /// window has closed.
    /// </summary>
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty = DependencyProperty.Register(
            nameof(WindowContent), typeof(FrameworkElement), typeof(PopupWindowAction), new PropertyMetadata(null));

        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(
            nameof(IsModal), typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));

        public FrameworkElement WindowContent
        {
            get => (FrameworkElement)GetValue(WindowContentProperty);
            set => SetValue(WindowContentProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (!(parameter is InteractionRequestedEventArgs args))
            {
                return;
            }

            var window = CreateWindow();
            window.Title = args.Context.Title;
            window.Content = (object)WindowContent ?? args.Context.Content;
            // The regions inside the content are made now, from the region manager the window
            // may have been given, so that they exist when the content gets the notification.
            Prism.Regions.RegionManager.UpdateRegions();
            var aware = WindowContent as IInteractionRequestAware ?? WindowContent?.DataContext as IInteractionRequestAware;
            if (aware != null)
            {
                aware.FinishInteraction = window.Close;
                aware.Notification = args.Context;
            }

            window.Closed += (sender, e) =>
            {
                // The content is given back so that the next request can show it again.
                window.Content = null;
                if (aware != null)
                {
                    aware.FinishInteraction = null;
                }

                args.Callback?.Invoke();
            };

            if (IsModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }

        protected virtual Window CreateWindow()
        {
            return new Window { Owner = Window.GetWindow(AssociatedObject) };
        }
    }
}
