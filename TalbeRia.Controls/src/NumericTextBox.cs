/*
 * A TextBox for a double held in NumericValue. Typing is filtered to digits and, when AllowDecimal
 * is set, the culture's decimal separator; pasted text must parse as a number. The value is
 * committed only when keyboard focus leaves: the text is parsed, clamped to Minimum and Maximum,
 * stored, and passed to Command. Any change to NumericValue or StringFormat rewrites the text, and
 * a StringFormat ending in a percent sign shows the value times 100. Command's CanExecuteChanged
 * drives IsEnabled.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalbeRia.Controls.Utils;

namespace TalbeRia.Controls
{
    public class NumericTextBox : TextBox
    {
        NumberFormatInfo m_NumberFormat;
        /// <summary>
        /// Matches optional whitespace and a percent sign at the very end; it both strips the sign
        /// from entered text and marks StringFormat as a percent format.
        /// </summary>
        static Regex m_PercentEndingRegex;

        public NumericTextBox()
        {
            // The number format is captured once at construction, so the accepted decimal
            // separator is the one current when the control was created.
            m_NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            Loaded += NumericTextBox_Loaded;
            Unloaded += NumericTextBox_Unloaded;
        }

        static NumericTextBox()
        {
            m_PercentEndingRegex = new Regex(@"\s*%$");
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(NumericTextBox),
                new PropertyMetadata(_OnCommandChanged));
        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one.
        /// </summary>
        static void _OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericTextBox)d)._UpdateCommand(e.OldValue as ICommand, e.NewValue as ICommand);
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(NumericTextBox),
                new PropertyMetadata());

        public double NumericValue
        {
            get { return (double)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(double), typeof(NumericTextBox),
                new PropertyMetadata(0d, _OnNumericValueChanged, _CoerceNumericValue));
        static void _OnNumericValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NumericTextBox).UpdateText();
        }
        /// <summary>
        /// Coercion uses the bounds in effect at the moment NumericValue is set.
        /// </summary>
        static object _CoerceNumericValue(DependencyObject d, object value)
        {
            var tb = d as NumericTextBox;

            return _CoerceValue((double)value, tb.Minimum, tb.Maximum);
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }
        /// <summary>
        /// Shares the NumericValue callback, so a new format rewrites the text at once. The default
        /// ends in a percent sign, which turns on the times-100 display.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register("StringFormat", typeof(string), typeof(NumericTextBox),
                new PropertyMetadata("{0:n2}%", _OnNumericValueChanged));

        public bool AllowDecimal
        {
            get { return (bool)GetValue(AllowDecimalProperty); }
            set { SetValue(AllowDecimalProperty, value); }
        }
        public static readonly DependencyProperty AllowDecimalProperty =
            DependencyProperty.Register("AllowDecimal", typeof(bool), typeof(NumericTextBox),
                new PropertyMetadata(false));

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericTextBox),
                new PropertyMetadata(double.NegativeInfinity));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NumericTextBox),
                new PropertyMetadata(double.PositiveInfinity));

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Enter arrives as a carriage return; it is swallowed and focus is cleared, which
            // fires OnLostKeyboardFocus and commits the value.
            if (e.Text == "\r")
            {
                e.Handled = true;
                Keyboard.ClearFocus();
                return;
            }

            var valid = false;

            // Only the last character is checked for a digit, so a longer composition ending in a
            // digit passes, while the decimal separator is accepted only as the whole input.
            // Anything else, a minus sign included, is blocked.
            valid = ((e.Text.Length > 0) && Char.IsDigit(e.Text, (e.Text.Length - 1)));
            valid |= ((e.Text == m_NumberFormat.NumberDecimalSeparator) && AllowDecimal);

            e.Handled = !valid;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            UpdateText();
        }
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Selection is queued on the dispatcher so it runs after the current focus and mouse
            // handling, which could otherwise reset it.
            Dispatcher.BeginInvoke(new Action(_SelectAll));
            base.OnGotKeyboardFocus(e);
        }
        void _SelectAll()
        {
            SelectAll();
        }
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // GetNumericValue already clamps, so the comparison is against the final value;
            // Command runs only when the value actually changes, with that value as its parameter.
            var value = GetNumericValue(Text);

            if (value != NumericValue)
            {
                SetCurrentValue(NumericValueProperty, value);
                CommandHelpers.ExecuteCommand(Command, value, CommandTarget);
            }

            // Text is reformatted even when nothing changed, so whatever was typed is replaced by
            // the formatted value.
            UpdateText();
            base.OnLostKeyboardFocus(e);
        }
        protected virtual bool ValidateText(string textToValidate)
        {
            var result = 0.0;

            // Parsing uses the current culture. Example: with AllowDecimal false, "2.5" parses but
            // has a fractional part and is rejected, while "3" passes.
            return !(double.TryParse(textToValidate, out result) == false || (AllowDecimal == false && result % 1 != 0));
        }
        protected virtual double GetNumericValue(string text)
        {
            var result = 0.0;

            // A failed parse leaves result at 0, so text that cannot be parsed commits 0 before
            // clamping. Example with the default format: "12.5 %" loses " %", parses to 12.5 and
            // is divided down to 0.125.
            double.TryParse(m_PercentEndingRegex.Replace(text, string.Empty), out result);
            if (m_PercentEndingRegex.IsMatch(StringFormat))
            {
                result /= 100;
            }

            return _CoerceValue(result, Minimum, Maximum);
        }
        protected virtual void UpdateText()
        {
            var value = NumericValue;

            // Mirrors GetNumericValue: 0.125 with "{0:n2}%" becomes 12.5 and is written as 12.50%,
            // using the current culture's separator.
            if (m_PercentEndingRegex.IsMatch(StringFormat))
            {
                value *= 100;
            }

            Text = string.Format(StringFormat, value);
        }
        /// <summary>
        /// A NaN or infinite bound counts as no bound, so with the default infinite bounds nothing
        /// is clamped. Example: with Minimum 0 and Maximum 10, a value of 15 gives 10 and a value
        /// of -3 gives 0.
        /// </summary>
        static double _CoerceValue(double value, double minimum, double maximum)
        {
            var result = value;

            if (double.IsNaN(minimum) == false && double.IsInfinity(minimum) == false)
            {
                result = Math.Max(minimum, result);
            }

            if (double.IsNaN(maximum) == false && double.IsInfinity(maximum) == false)
            {
                result = Math.Min(maximum, result);
            }

            return result;
        }
        void NumericTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            DataObject.RemovePastingHandler(this, _OnPaste);
        }

        /// <summary>
        /// The paste handler is attached on Loaded and detached on Unloaded, so the control does
        /// not hold it while it is out of the tree.
        /// </summary>
        void NumericTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            DataObject.AddPastingHandler(this, _OnPaste);
        }
        void _OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text data is always refused; text is refused when ValidateText rejects it, and
            // derived classes can change that check.
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                string clipboardData = Convert.ToString(e.DataObject.GetData(DataFormats.Text));

                if (!ValidateText(clipboardData))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
        void _UpdateCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= CanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CanExecuteChanged;
            }
        }

        void CanExecuteChanged(object sender, EventArgs e)
        {
            // The check passes no parameter, whereas Command itself runs with the committed value
            // as its parameter.
            IsEnabled = CommandHelpers.CanExecuteCommandSource(Command, null, CommandTarget);
        }
    }
}
