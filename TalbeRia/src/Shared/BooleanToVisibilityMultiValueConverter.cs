using System;
using System.Globalization;
using System.Windows;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Multi-binding converter class for boolean values that will result
    /// in a <see cref="Visibility"/> value.
    /// </summary>
    public class BooleanToVisibilityMultiValueConverter : BooleanMultiValueConverter
    {
        /// <inheritdoc />
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A false result gives Collapsed, not Hidden, so the element takes no layout space.
            return (bool)base.Convert(values, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
