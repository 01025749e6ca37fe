/*
 * Turns a double into a pixel GridLength and back into its number. The casts throw on other input
 * types, and back-conversion drops the unit, so 2* reads back as 2.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    public class GridLengthConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var doubleValue = (double)value;
            var gridLength = new GridLength((double)doubleValue);
            return gridLength;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((GridLength) value).Value;
        }

    }
}
