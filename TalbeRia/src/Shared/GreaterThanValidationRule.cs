/*
 * A WPF binding-group validation rule that reads two named properties from the group's first item
 * and compares them. It reports ErrorMessage unless the first value compares as not greater than
 * the second.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalbeRia.Shared
{
    public class GreaterThanValidationRule : ValidationRule
    {
        private string _startPropertyName;

        private string _endPropertyName;

        private string _errorMessage;

        public string StartPropertyName
        {
            get => _startPropertyName;
            set => _startPropertyName = value;
        }

        public string EndPropertyName
        {
            get => _endPropertyName;
            set => _endPropertyName = value;
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => _errorMessage = value;
        }

        /// <summary>
        /// Value must be a BindingGroup with at least one item. The result is valid only if both
        /// values are found, both are IComparable, and start.CompareTo(end) does not return exactly
        /// 1. For example, start 3 and end 5 give -1, which is valid, while start 5 and end 3 give
        /// 1, which is an error. Any missing value fails too.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var bindingGroup = (BindingGroup) value;
            var item = bindingGroup.Items[0];

            object start;
            object end;
            if (bindingGroup.TryGetValue(item, StartPropertyName, out start) &&
                bindingGroup.TryGetValue(item, EndPropertyName, out end))
                if (start is IComparable comparableStart)
                {
                    var comparableEnd = end as IComparable;
                    if (comparableEnd != null && comparableStart.CompareTo(comparableEnd) != 1)
                        return ValidationResult.ValidResult;
                }

            return new ValidationResult(false, ErrorMessage);
        }
    }
}
