/*
 * WPF binding converters with no state. One turns any sequence into a comma-separated string,
 * either of the items themselves or of one named property read from each item. The other shifts an
 * integer between zero-based and one-based form in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace TalbeRia.GHSWizard
{
    public class CollectionJoinConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var collection = value as IEnumerable;
            // Null or a value that is not a sequence shows as an empty string instead of failing
            // the binding.
            if (collection == null)
            {
                return string.Empty;
            }

            var propertyName = parameter as string;
            IEnumerable<string> collectionInString;
            if (propertyName != null)
            {
                // The property is looked up on each item's runtime type, so items of different
                // types work if each has the property; a missing property or a null property value
                // makes the lookup or ToString throw.
                collectionInString = from c in collection.Cast<object>()
                                     select c.GetType().GetProperty(propertyName).GetValue(c).ToString();
            }
            else
            {
                collectionInString = from c in collection.Cast<object>()
                                     select c.ToString();
            }

            // Example: items 1, 2, 3 give "1, 2, 3"; an empty sequence gives an empty string.
            return string.Join(", ", collectionInString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class HumanReadableIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: stored index 0 is shown as 1, and ConvertBack turns an entered 1 back into
            // 0.
            return System.Convert.ToInt32(value) + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value) - 1;
        }

    }
}
