/*
 * Combines the values of a multi-binding into one object: Convert returns a shallow copy of the
 * values array, a separate array from the one the binding passed in, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using Telerik.Windows.Documents.Extensibility;

namespace TalbeRia.App.EditModule
{
    public class CombineConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
