/*
 * Binding converter that reports whether a value is a sequence with at least one item; null or a
 * non-sequence gives false, and converting back is not supported.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace TalbeRia.GHSWizard
{
    public class CollectionToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var collection = value as IEnumerable;
            if (collection == null)
            {
                return false;
            }
            // Any stops at the first item, so at most one element is enumerated even for a long
            // sequence.
            return collection.Cast<Object>().Any();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
