/*
 * Multi-binding converter that turns item bounds and a relative origin point into the absolute X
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
    public class OriginPositionXConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            RectangleF bounds;
            System.Windows.Point originPositionPoint;
            if (!values.GetValue(0, out bounds) || !values.GetValue(1, out originPositionPoint))
            {
                return null;
            }
           
            // The origin X is a fraction of the width: bounds X 10, width 50 and origin X 0.5 give
            // 10 + 0.5 × 50 = 35.
            var originX = bounds.X + (originPositionPoint.X * bounds.Width);
            return originX;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
