/*
 * Combines several bound boolean values into one by AND, or by OR when the converter parameter
 * reads "OR" in any casing; Convert is virtual so a subclass can map the combined result to
 * another type, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Multi-binding converter class for boolean values.
    /// </summary>
    public class BooleanMultiValueConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset binding counts as false, and any other value must be a bool or the cast
            // throws while the loop below runs.
            var inputs = values.Select(c => c != DependencyProperty.UnsetValue && (bool)c);
            var orMode = "OR".Equals(parameter?.ToString(), StringComparison.InvariantCultureIgnoreCase);

            bool result;
            if (orMode)
            {
                result = false;

                foreach (var input in inputs)
                {
                    result |= input;
                }
            }
            else
            {
                // AND starts at true and OR starts at false, so an empty values array gives true
                // in AND mode and false in OR mode.
                result = true;

                foreach (var input in inputs)
                {
                    result &= input;
                }
            }

            return result;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
