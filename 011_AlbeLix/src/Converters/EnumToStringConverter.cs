using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using AlbeLix.Helpers;

namespace AlbeLix.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    public sealed class EnumToStringConverter : IValueConverter
    {
        /// <summary>
        ///     First try finding a key in the resource library using the parameter submitted.
        ///     If no parameter is submitted or the key couldn't be found, fallback to looking for an enum literal description.
        ///     If no enum literal description can be found as well, use the enum literal as output.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer a fixed placeholder is shown instead of looking up resources.
            if (DebugHelper.IsDesignTime()) return "Enum";

            if (parameter is string language)
            {
                return GetTranslationKey(value, language);
            }
            return value == null ? "" : GetName(value);
        }

        private static object GetName(object value)
        {
            // A value that is not a named enum member, such as combined flags, has no name and is
            // shown as its ToString text.
            var name = Enum.GetName(value.GetType(), value);
            if (name == null) return value.ToString();
            var fi = value.GetType().GetField(name);
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                // we're only getting the first description we find
                // others will be ignored
                var description = attributes[0].Description;
                // The description is used as a resource key and is shown unchanged when no such
                // resource is found.
                description = Application.Current.TryFindResource(description) as string ?? description;
                return description;
            }

            return Enum.GetName(value.GetType(), value);
        }

        private static object GetTranslationKey(object value, string parameter)
        {
            if (value == null)
                return "";

            // The resource key is the parameter plus the member name, for example "Lang.Red".
            // Application.Current must be set.
            var translation = Application.Current.TryFindResource(parameter + "." + Enum.GetName(value.GetType(), value));
            return translation ?? GetName(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => DebugHelper.IsDesignTime()
                ? null
                : targetType.GetEnumValues().Cast<object>().FirstOrDefault(e => GetName(e).Equals(value)) ??
                  Enum.Parse(targetType, value.ToString());
    }
}
