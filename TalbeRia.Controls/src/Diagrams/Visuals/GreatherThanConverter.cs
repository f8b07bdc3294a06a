using System;
using System.Globalization;
using System.Windows.Data;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// True when the bound number is greater than the number given as the converter parameter,
    /// for example a selection count of 2 against 0; a missing value gives false.
    /// </summary>
    public class GreatherThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            return System.Convert.ToDouble(value, culture) > System.Convert.ToDouble(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
