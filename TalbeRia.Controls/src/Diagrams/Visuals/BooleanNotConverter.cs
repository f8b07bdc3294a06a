using System;
using System.Globalization;
using System.Windows.Data;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Negates a bound flag, both ways.
    /// </summary>
    public class BooleanNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value, culture);
        }
    }
}
