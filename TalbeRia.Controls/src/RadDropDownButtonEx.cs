/*
 * Closes the drop-down's popup a set time after the mouse leaves the popup content. A
 * DispatcherTimer created disabled is started on MouseLeave and stopped on MouseEnter, and its
 * tick sets IsOpen to false. AutoCloseDelay is copied into the timer's Interval whenever it
 * changes. A zero delay, which is the default, never starts the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace TalbeRia.Controls
{
    /// <summary>
    /// Represents an extended version of <see cref="RadDropDownButton"/> that closes its popup after a delay once the mouse leaves it.
    /// </summary>
    public class RadDropDownButtonEx : RadDropDownButton
    {
        public static readonly DependencyProperty AutoCloseDelayProperty =
            DependencyProperty.Register(
                nameof(AutoCloseDelay),
                typeof(TimeSpan),
                typeof(RadDropDownButtonEx),
                new PropertyMetadata(TimeSpan.Zero, OnAutoCloseDelayChanged));

        private Popup _popup;

        private readonly DispatcherTimer _timer;

        public RadDropDownButtonEx()
        {
            // At construction AutoCloseDelay still holds its default, so later values reach the
            // timer through OnAutoCloseDelayChanged.
            _timer = new DispatcherTimer(AutoCloseDelay, DispatcherPriority.Loaded, HandleTick, Dispatcher)
            {
                IsEnabled = false
            };
        }

        /// <summary>
        /// Gets or sets the time to wait before closing the popup.
        /// </summary>
        public TimeSpan AutoCloseDelay
        {
            get => (TimeSpan)GetValue(AutoCloseDelayProperty);
            set => SetValue(AutoCloseDelayProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _popup = GetTemplateChild("PART_Popup") as Popup;

            // The mouse handlers go on the popup's child; when the popup has no child, no
            // auto-close is wired.
            if (_popup.Child != null)
            {
                _popup.Child.MouseEnter += Child_MouseEnter;
                _popup.Child.MouseLeave += Child_MouseLeave;
            }
        }

        /// <summary>
        /// Re-entering the popup before the delay elapses cancels the pending close.
        /// </summary>
        private void Child_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_timer.IsEnabled)
            {
                _timer.Stop();
            }
        }

        private void Child_MouseLeave(object sender, MouseEventArgs e)
        {
            if (AutoCloseDelay != TimeSpan.Zero)
            {
                _timer.Start();
            }
        }

        private void HandleTick(object sender, EventArgs e)
        {
            // Stopping first makes each mouse leave close the popup at most once.
            _timer.Stop();
            IsOpen = false;
        }

        private static void OnAutoCloseDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var drop = d as RadDropDownButtonEx;
            drop._timer.Interval = (TimeSpan)e.NewValue;
        }
    }
}
