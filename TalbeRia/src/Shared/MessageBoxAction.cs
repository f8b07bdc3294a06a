/*
 * A trigger action for Prism interaction requests that shows a modal MessageBox built from the
 * request's Title and Content. It then writes the user's answer back into the request's context
 * and calls the request's callback. Every dialog setting is a dependency property, so XAML can
 * bind or style it.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    public class MessageBoxAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
            typeof(MessageBoxImage), typeof(MessageBoxAction),
            new PropertyMetadata(MessageBoxImage.None));

        public static readonly DependencyProperty ButtonProperty = DependencyProperty.Register("Button",
            typeof(MessageBoxButton), typeof(MessageBoxAction), new PropertyMetadata(MessageBoxButton.OK));

        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register("Options",
            typeof(MessageBoxOptions), typeof(MessageBoxAction), new PropertyMetadata(MessageBoxOptions.None));

        public static readonly DependencyProperty DefaultResultProperty = DependencyProperty.Register("DefaultResult",
            typeof(MessageBoxResult), typeof(MessageBoxAction), new PropertyMetadata(MessageBoxResult.None));

        /// <summary>
        /// ExpectedResult is the answer that counts as a confirmation. Its default of None confirms
        /// only if the box returns None.
        /// </summary>
        public static readonly DependencyProperty ExpectedResultProperty = DependencyProperty.Register("ExpectedResult",
            typeof(MessageBoxResult), typeof(MessageBoxAction), new PropertyMetadata(MessageBoxResult.None));

        public MessageBoxImage Icon
        {
            get => (MessageBoxImage)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public MessageBoxButton Button
        {
            get => (MessageBoxButton)GetValue(ButtonProperty);
            set => SetValue(ButtonProperty, value);
        }

        public MessageBoxOptions Options
        {
            get => (MessageBoxOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public MessageBoxResult DefaultResult
        {
            get => (MessageBoxResult)GetValue(DefaultResultProperty);
            set => SetValue(DefaultResultProperty, value);
        }

        public MessageBoxResult ExpectedResult
        {
            get => (MessageBoxResult)GetValue(ExpectedResultProperty);
            set => SetValue(ExpectedResultProperty, value);
        }

        /// <summary>
        /// Parameters other than InteractionRequestedEventArgs are ignored. The box is owned by the
        /// window that contains AssociatedObject, and Content is converted to text with
        /// Convert.ToString.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs args)
            {
                var result = MessageBox.Show(Window.GetWindow(AssociatedObject), Convert.ToString(args.Context.Content),
                    args.Context.Title, Button, Icon,
                    DefaultResult, Options);

                // Canceled and Confirmed are set separately. With Button YesNoCancel and
                // ExpectedResult Yes, the answer Cancel gives Canceled true and Confirmed false,
                // and the answer Yes gives Canceled false and Confirmed true.
                if (args.Context is ICancelableConfirmation context)
                    context.Canceled = result == MessageBoxResult.Cancel;

                if (args.Context is IConfirmation)
                    (args.Context as IConfirmation).Confirmed = result == ExpectedResult;

                // The callback runs after both flags are written, so the requester sees the final
                // answer.
                args.Callback();
            }
        }
    }
}
