/*
 * Shows an element only when a bound number equals the converter parameter. Both are converted to
 * Int32 in the invariant culture, so with parameter "2" a value of 2 gives Visible and 3 gives
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TalbeRia.App.EditModule
{
    public class IntegerToVisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or parameter converts to 0, and a non-numeric string throws
            // FormatException.
            int filter = System.Convert.ToInt32(parameter, System.Globalization.CultureInfo.InvariantCulture);
            return System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) == filter ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
