/*
 * A one-way converter that gives true for null, empty or whitespace strings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlbeLix.Converters;

[ValueConversion(typeof(string), typeof(bool))]
public sealed class IsNullOrWhiteSpaceConverter : IValueConverter
{
    /// <summary>
    /// A non-string value gives true only when it is null; for example, 5 gives false.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string stringValue 
        ? string.IsNullOrWhiteSpace(stringValue) 
        : value == null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
