/*
 * Maps a bool to Visible or to a chosen hidden state, and back again. Both directions apply the
 * same two inversions, the Option parameter for each binding and the Inverted flag for the whole
 * converter, so a round trip returns the original bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Visibility = System.Windows.Visibility;

namespace AlbeLix.Converters
{
    /// <summary>Converts  Boolean into Visibility</summary>
    [ValueConversion(typeof(bool), typeof(Visibility), ParameterType = typeof(Option))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        private Visibility _invisibility = Visibility.Collapsed;
        public bool Inverted { get; set; } = false;

        public Visibility Invisibility
        {
            get => _invisibility;
            set
            {
                // Allowing Visible would make true and false look the same.
                if (value == Visibility.Visible) throw new ArgumentOutOfRangeException(nameof(value), "Invisibility cannot be `Visible`.");

                _invisibility = value;
            }
        }

        /// <summary>Flow value into view.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool input yields UnsetValue, so the binding uses its fallback value.
            if (!(value is bool)) return DependencyProperty.UnsetValue;

            var v = (bool)value;

            // The parameter may be the enum itself or its text, such as ConverterParameter=Invert;
            // a null or unparsable parameter leaves the value unchanged.
            if (parameter is Option option || Enum.TryParse(parameter?.ToString(), out option))
            {
                if (option == Option.Invert)
                {
                    v = !v;
                }
            }

            // The two inversions cancel: parameter Invert together with Inverted true maps true to
            // Visible.
            if (Inverted) v = !v;
            return v ? Visibility.Visible : Invisibility;
        }

        /// <summary>Flow value back from view.</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Visibility)) return DependencyProperty.UnsetValue;

            // Hidden and Collapsed both read back as false.
            var v = (Visibility)value == Visibility.Visible;

            if (parameter is Option option || Enum.TryParse(parameter?.ToString(), out option))
            {
                if (option == Option.Invert)
                {
                    v = !v;
                }
            }
            if (Inverted) v = !v;

            return v;
        }

        public enum Option
        {
            None = 0,
            Invert = 1
        }
    }
}
