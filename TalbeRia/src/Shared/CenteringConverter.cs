/*
 * Multi-binding converter that returns the offset that centers a child inside its parent along one
 * axis: half the parent size minus half the child size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Data;

namespace TalbeRia.Shared {
    public class CenteringConverter : IMultiValueConverter {
        public CenteringConverter() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
        }

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture) {
            // If any bound value is still unset, NaN is returned before any cast is tried, which
            // leaves the position undefined until both sizes arrive.
            if (((IEnumerable) values).OfType<object>().FirstOrDefault(v => v == DependencyProperty.UnsetValue) != null) {
                return Double.NaN;
            }

            // values[0] is the parent size and values[1] the child size, both boxed doubles. For
            // example, 300 and 100 give 150 - 50 = 100, and a child larger than its parent gives a
            // negative offset.
            var parentsize = (double) values[0];
            var size        = (double) values[1];
            return parentsize / 2 - size / 2;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture) {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
