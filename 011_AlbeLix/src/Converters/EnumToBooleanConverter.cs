/*
 * Turns an enum value into whether it equals the member named by the converter parameter, and
 * turns the result back into that member.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    [Obsolete("Consider using EqualsToBoolConverter instead, which also supports string representations and multi-value conversion.")]
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumString = parameter as string;
            // A missing or non-string parameter, a null value, or a value that is not a single
            // defined member, such as combined flags, gives UnsetValue.
            if (enumString == null || value == null || !Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // Parsing throws when the parameter names no member of the value's enum type.
            var parameterValue = Enum.Parse(value.GetType(), enumString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            return Enum.Parse(targetType, enumString);
        }
    }
}
