/*
 * Multi-binding converter that turns item bounds and a relative origin point into the absolute Y
 * coordinate of that origin, or null when either input is null, unset or absent.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using TalbeRia.App.Extensions;

namespace TalbeRia.App.EditModule
{
    public class OriginPositionYConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            RectangleF bounds;
            System.Windows.Point originPositionPoint;
            if (!values.GetValue(0, out bounds) || !values.GetValue(1, out originPositionPoint))
            {
                return null;
            }
            
            // The origin Y is a fraction of the height: bounds Y 20, height 40 and origin Y 0.25
            // give 20 + 0.25 × 40 = 30.
            var originY = bounds.Y + (originPositionPoint.Y * bounds.Height);
            return originY;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
