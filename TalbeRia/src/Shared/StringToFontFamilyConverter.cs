using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Converts a font family name to to a <see cref="FontFamily"/> instance.
    /// </summary>
    public class StringToFontFamilyConverter: IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fontName = value as string;

            // The name must match an installed family exactly and case-sensitively; any other name
            // gives null, not a fallback.
            if (string.IsNullOrEmpty(fontName) || !FontFamily.Families.Any(c => c.Name.Equals(fontName)))
            {
                return null;
            }

            try
            {
                return new FontFamily(fontName);
            }
            catch (ArgumentException)
            {
                // Ignore errors when loading fonts
                // Just default to a generic font
                return FontFamily.GenericSansSerif;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as FontFamily)?.Name;
        }
    }
}
