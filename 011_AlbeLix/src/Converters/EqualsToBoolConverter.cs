/*
 * Compares a bound value with the converter parameter, or two bound values with each other, and
 * yields a bool. Back-conversion writes the parameter when the bool is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    [ValueConversion(typeof(object), typeof(bool), ParameterType = typeof(object))]
    public sealed class EqualsToBoolConverter : IValueConverter, IMultiValueConverter
    {
        public object DefaultParameterValue { get; set; } = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset source counts as a match.
            if (value == DependencyProperty.UnsetValue)
            {
                return true;
            }

            parameter = parameter ?? DefaultParameterValue;

            // A null value matches a null or empty-text parameter. Otherwise the text forms are
            // compared as well, so the enum member Fast matches the string "Fast".
            return value == null 
                ? parameter == null || string.IsNullOrEmpty(parameter.ToString()) 
                : value.Equals(parameter) /*this outputs exactly the same value as `object.Equals(value, parameter) does*/
                    || value.ToString().Equals(parameter?.ToString());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only exactly two values are compared; any other count gives UnsetValue.
            if (values.Length != 2) return DependencyProperty.UnsetValue;

            return Equals(values[0], values[1]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            parameter = parameter ?? DefaultParameterValue;

            // False returns DoNothing, so the source keeps its value.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => null;
    }
}
