/*
 * Implements a numeric spinner: a Value clamped between Minimum and Maximum that two template
 * buttons move by multiples of IncrementStep. A click converts the button's Content to an integer
 * delta. UpdateContent scales that delta by IncrementStep and clamps the sum with the same helper
 * the Value coercion uses. It then stores the result and runs the bound Command with the new
 * value. Assigning a Command moves the CanExecuteChanged subscription from the previous command to
 * the new one, so the control's IsEnabled follows the current command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TalbeRia.Controls.Utils;

namespace TalbeRia.Controls
{
    public class NumericUpDown : ContentControl
    {
        /// <summary>
        /// Changing the command moves the CanExecuteChanged subscription from the old command to
        /// the new one through CommandChanged.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(NumericUpDown), new PropertyMetadata(CommandChanged));

        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(NumericUpDown), new PropertyMetadata());

        /// <summary>
        /// Default 0.125, so a click with a delta of 1 moves Value by an eighth.
        /// </summary>
        public static readonly DependencyProperty IncrementStepProperty = DependencyProperty.Register("IncrementStep", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.125));

        /// <summary>
        /// Every value written is passed through CoerceValue, so Value stays inside Minimum and
        /// Maximum whenever those bounds are finite.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.0, null, CoerceValue));

        /// <summary>
        /// The infinite defaults for Minimum and Maximum leave Value unbounded, because the clamp
        /// ignores infinite and NaN bounds.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.NegativeInfinity));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty LeftButtonStyleProperty = DependencyProperty.Register("LeftButtonStyle", typeof(Style), typeof(NumericUpDown), new PropertyMetadata());

        public static readonly DependencyProperty RightButtonStyleProperty = DependencyProperty.Register("RightButtonStyle", typeof(Style), typeof(NumericUpDown), new PropertyMetadata());

        /// <summary>
        /// Template buttons found in OnApplyTemplate; when a button's Content is set, it is read as
        /// the integer delta for a click.
        /// </summary>
        private ButtonBase _left;

        private ButtonBase _right;

        static NumericUpDown()
        {
            // Points the default style key at this type, so the theme style for NumericUpDown
            // supplies the template with the PART_Left and PART_Right buttons.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)GetValue(CommandTargetProperty);
            }
            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        public double IncrementStep
        {
            get
            {
                return (double)GetValue(IncrementStepProperty);
            }
            set
            {
                SetValue(IncrementStepProperty, value);
            }
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        public Style LeftButtonStyle
        {
            get
            {
                return (Style)GetValue(LeftButtonStyleProperty);
            }
            set
            {
                SetValue(LeftButtonStyleProperty, value);
            }
        }

        public Style RightButtonStyle
        {
            get
            {
                return (Style)GetValue(RightButtonStyleProperty);
            }
            set
            {
                SetValue(RightButtonStyleProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply PART_Left and PART_Right as ButtonBase elements, because
            // their Click events are subscribed straight away.
            _left = GetTemplateChild("PART_Left") as ButtonBase;
            _left.Click += left_Click;

            _right = GetTemplateChild("PART_Right") as ButtonBase;
            _right.Click += right_Click;
        }

        /// <summary>
        /// Adds delta times IncrementStep to Value, then clamps: with Value 1.0, delta 1 and a step
        /// of 0.125 the sum is 1.125. SetCurrentValue changes the value without replacing a binding
        /// or style setter on Value, and the command receives the clamped value rather than the raw
        /// sum.
        /// </summary>
        protected virtual void UpdateContent(double delta)
        {
            double temp = Value + (delta * IncrementStep);

            temp = CoerceValueHelper(temp, Minimum, Maximum);

            SetCurrentValue(ValueProperty, temp);

            CommandHelpers.ExecuteCommand(Command, temp, CommandTarget);
        }

        /// <summary>
        /// Property-changed callback for Command; hands the old and new commands to
        /// SetCommandEvents.
        /// </summary>
        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = d as NumericUpDown;
            control.SetCommandEvents(e.OldValue as ICommand, e.NewValue as ICommand);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            NumericUpDown or = d as NumericUpDown;

            return CoerceValueHelper((double)value, or.Minimum, or.Maximum);
        }

        /// <summary>
        /// Clamps value to min and then to max, skipping either bound that is NaN or infinite. With
        /// min 0 and max 3, a value of 5 gives 3 and -2 gives 0. If min exceeds max, the max clamp
        /// runs last and wins: min 5, max 3 and value 4 give 3.
        /// </summary>
        private static double CoerceValueHelper(double value, double min, double max)
        {
            double ret = value;

            if (!double.IsNaN(min) && !double.IsInfinity(min))
            {
                ret = Math.Max(min, ret);
            }

            if (!double.IsNaN(max) && !double.IsInfinity(max))
            {
                ret = Math.Min(max, ret);
            }

            return ret;
        }

        private void SetCommandEvents(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= CommandCanExecuteChanged;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CommandCanExecuteChanged;
            }
        }

        /// <summary>
        /// Enables or disables the whole control from the command's CanExecute, which is queried
        /// with a null parameter rather than the current Value.
        /// </summary>
        private void CommandCanExecuteChanged(object editor, EventArgs e)
        {
            IsEnabled = CommandHelpers.CanExecuteCommandSource(Command, null, CommandTarget);
        }

        /// <summary>
        /// With no Content the left button steps up by one increment; otherwise its Content is
        /// converted to an integer and used as the multiplier, so a Content of 5 adds five steps.
        /// </summary>
        private void left_Click(object sender, RoutedEventArgs e)
        {
            UpdateContent(Convert.ToInt32(_left.Content ?? 1));
        }

        /// <summary>
        /// With no Content the right button steps down by one increment; a Content of -2 would
        /// instead subtract two steps.
        /// </summary>
        private void right_Click(object sender, RoutedEventArgs e)
        {
            UpdateContent(Convert.ToInt32(_right.Content ?? -1));
        }
    }
}
