using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using AlbeLix.Helpers;

namespace AlbeLix.Converters
{
    [Obsolete("Use EnumToStringConverter instead.")]
    [ValueConversion(typeof(Enum), typeof(string))]
    public class StringToEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DebugHelper.IsDesignTime()) return value;

            return value == null ? "" : GetName(value);
        }

        private static object GetName(object value)
        {
            // Looks up the enum member's field so its DescriptionAttribute can be read. A value
            // that matches no named member, such as combined flags, has no name and is shown as its ToString text.
            string? name = Enum.GetName(value.GetType(), value);
            if (name == null) return value.ToString()!;
            FieldInfo fi = value.GetType().GetField(name)!;
            
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Without a Description the plain member name is used, for example Red gives "Red".
            return (attributes != null && attributes.Length > 0) ? attributes[0].Description : Enum.GetName(value.GetType(), value)!;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DebugHelper.IsDesignTime()) return value;

            // Matches the display text against every member's description or name first. If
            // nothing matches, the text is parsed as a member name and throws when it is not one.
            foreach (object? val in Enum.GetValues(targetType))
            {
                if (GetName(val).Equals(value))
                    return val;
            }
            return Enum.Parse(targetType, value.ToString()!);
        }
    }
}
