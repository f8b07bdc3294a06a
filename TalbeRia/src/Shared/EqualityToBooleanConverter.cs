/*
 * Turns a bound value into true when it equals the converter parameter. Going back, true yields
 * the parameter and anything else yields null.
 */
using System;
using System.Windows.Data;

namespace TalbeRia.Shared {
    public class EqualityToBooleanConverter : IValueConverter {
        public EqualityToBooleanConverter() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // object.Equals compares boxed values by value, and null equals null.
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null || parameter == null) {
                return null;
            }

            var toCompare = false;
            // A value that Convert.ToBoolean cannot turn into a bool is caught and treated as
            // false, so it also gives null.
            try {
                toCompare = System.Convert.ToBoolean(value);
            } catch (Exception) {
            }

            if (!toCompare) {
                return null;
            }

            return parameter;
        }
    }
}
