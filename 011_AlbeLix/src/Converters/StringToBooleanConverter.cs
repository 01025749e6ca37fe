/*
 * Reports whether a bound string equals the string given as the converter parameter. It returns
 * true in the designer or when the design-mode check throws, and false for a null value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    [Obsolete("Use EqualsToBoolConverter instead")]
    [ValueConversion(typeof(string), typeof(bool))]
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // always return true in design mode
            bool isInDesignMode;
            // The design-mode check runs only when a main window exists; without one, conversion
            // goes straight to the comparison.
            if (Application.Current.MainWindow != null)
            {
                try
                {
                    isInDesignMode = DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow);
                    if (isInDesignMode) return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            if (value == null) return false;
            var comparee = (string)value;
            var comparator = (string)parameter;

            // string.Equals is ordinal and case-sensitive: "Edit" matches "Edit" but not "edit",
            // and a null parameter never matches.
            var result = comparee.Equals(comparator);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
