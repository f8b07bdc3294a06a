/*
 * A NumericTextBox that keeps NumericValue in NumericValueUnit while showing and reading it in
 * DisplayUnit with a unit suffix. UpdateText converts the stored value to the display unit and
 * appends the symbol. On focus the symbol is stripped so the user edits a bare number, and on
 * commit GetNumericValue strips it again, parses through the base class and converts back to
 * NumericValueUnit. Decimal input is allowed from construction.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Utils;

namespace TalbeRia.Controls
{
    public class UnitFormattedTextBox : NumericTextBox
    {
        NumberFormatInfo m_NumberFormat;

        public UnitFormattedTextBox()
        {
            m_NumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            AllowDecimal = true;
        }

        public Unit NumericValueUnit
        {
            get { return (Unit)GetValue(NumericValueUnitProperty); }
            set { SetValue(NumericValueUnitProperty, value); }
        }
        public static readonly DependencyProperty NumericValueUnitProperty =
            DependencyProperty.Register("NumericValueUnit", typeof(Unit), typeof(UnitFormattedTextBox),
                new PropertyMetadata(Unit.Inches, _OnValueUpdated));

        public Unit DisplayUnit
        {
            get { return (Unit)GetValue(DisplayUnitProperty); }
            set { SetValue(DisplayUnitProperty, value); }
        }
        public static readonly DependencyProperty DisplayUnitProperty =
            DependencyProperty.Register("DisplayUnit", typeof(Unit), typeof(UnitFormattedTextBox),
                new PropertyMetadata(Unit.Inches, _OnValueUpdated));

        /// <summary>
        /// A change to either unit rewrites the text in the current display unit.
        /// </summary>
        static void _OnValueUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UnitFormattedTextBox).UpdateText();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The symbol is stripped before the base call queues SelectAll, so the selection
            // covers only the bare number.
            Text = _RemoveSymbolFromEnd(Text);
            base.OnGotKeyboardFocus(e);
        }
        protected override bool ValidateText(string textToValidate)
        {
            textToValidate = _RemoveSymbolFromEnd(textToValidate);
            return base.ValidateText(textToValidate);
        }
        protected override double GetNumericValue(string text)
        {
            string removedSymbol = _RemoveSymbolFromEnd(text);

            double value = base.GetNumericValue(removedSymbol);

            // Convert.ToDecimal throws OverflowException for NaN and infinities, so these values
            // skip unit conversion and pass through unchanged.
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value;

            // Example with DisplayUnit Centimeters: "2.54cm" becomes "2.54", parses to 2.54, and
            // UnitValueWrapper converts it from centimeters into NumericValueUnit.
            var unitWrapper = new UnitValueWrapper(System.Convert.ToDecimal(value), DisplayUnit);

            return System.Convert.ToDouble(unitWrapper.ConvertTo(NumericValueUnit));
        }
        protected override void UpdateText()
        {
            if (double.IsNaN(NumericValue) || double.IsInfinity(NumericValue))
            {
                Text = NumericValue.ToString();
                return;
            }

            var unitWrapper = new UnitValueWrapper(System.Convert.ToDecimal(NumericValue), NumericValueUnit);

            // A DisplayUnit other than these four leaves Text as it was.
            if (DisplayUnit == Unit.Inches)
            {
                Text = string.Format(StringFormat, unitWrapper.Inches) + "\"";
            }
            else if (DisplayUnit == Unit.Centimeters)
            {
                Text = string.Format(StringFormat, unitWrapper.Centimeters) + "cm";
            }
            else if (DisplayUnit == Unit.Pixels)
            {
                Text = string.Format(StringFormat, unitWrapper.Pixels) + "px";
            }
            else if (DisplayUnit == Unit.Mils)
            {
                Text = string.Format(StringFormat, unitWrapper.Mills) + "mil";
            }
        }
        static string _RemoveSymbolFromEnd(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            char lastChar = text[text.Length - 1];

            // Single-character unit symbols are checked first, the '"' that UpdateText writes among
            // them.
            if (lastChar == '\u2033' || lastChar == '\u339D' || lastChar == '"')
            {
                text = text.Remove(text.Length - 1, 1);
            }
            else if (text.EndsWith("cm"))
            {
                text = text.Remove(text.Length - ("cm".Length), ("cm".Length));
            }
            else if (text.EndsWith("mil"))
            {
                text = text.Remove(text.Length - ("mil".Length), ("mil".Length));
            }
            else if (text.EndsWith("px"))
            {
                text = text.Remove(text.Length - ("px".Length), ("px".Length));
            }

            // Only one suffix is removed and the rest is trimmed, so "3.5 cm" yields "3.5"; null
            // or empty text is returned untouched.
            return text.Trim();
        }
    }
}
