/*
 * Turns a PageRange into its text for display and parses text such as "3-7" or "5" back into one;
 * text that does not parse returns DependencyProperty.UnsetValue, so the binding sets no value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalbeRia.Shared
{
    /// <summary>
    /// This class converts a <see cref="PageRange"/> object to and from its
    /// string representation.
    /// </summary>
    public class PageRangeConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var pageRange = (PageRange)value;

            return pageRange.ToString();
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pageRangeStr = value as string;

            if (string.IsNullOrEmpty(pageRangeStr))
            {
                return null;
            }

            // Split always yields at least one part, and any parts after the second are ignored,
            // so "2-4-9" gives pages 2 to 4.
            var pages = pageRangeStr.Split('-');
            var first = 0;
            if (pages.Length > 0 && !int.TryParse(pages[0].Trim(), out first))
            {
                return DependencyProperty.UnsetValue;
            }

            // A single number makes a one-page range, so "5" gives first and last both 5, while
            // "-3" fails because its empty first part does not parse.
            var last = first;
            if (pages.Length > 1 && !int.TryParse(pages[1].Trim(), out last))
            {
                return DependencyProperty.UnsetValue;
            }

            return new PageRange(first, last);
        }
    }
}
