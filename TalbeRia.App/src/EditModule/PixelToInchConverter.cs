/*
 * Converts a length in device-independent pixels to inches and back, at 96 per inch: 192 becomes
 * 2, and 1.5 entered in the field becomes 144.
 */
using System;
using System.Windows.Data;

namespace TalbeRia.App.EditModule
{
    public class PixelToInchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; any other type throws InvalidCastException.
            return (double)value / 96.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = double.NaN;

            // Input that cannot be read as an invariant-culture number leaves NaN, and NaN times
            // 96 is still NaN.
            try
            {
                result = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Do nothing
            }

            return result * 96.0;
        }
    }
}
