/*
 * Combines several boolean bindings into one Visibility for a WPF MultiBinding. A
 * MultiBoolToVisibilityOption passed as the converter parameter picks the rule: all true, at least
 * one true, at least one false, or all false. Convert answers Visible while the designer runs and
 * when no values arrive. If any binding has not yet produced a value, the rules are checked with
 * Equals, so unset entries count as neither true nor false; otherwise every value is cast to bool.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace AlbeLix.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class MultiBoolToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
        {
            var defaultResult = Visibility.Visible;

            if (IsInDesignMode()) return defaultResult;

            if (values == null || values.Length == 0)
            {
                return defaultResult;
            }

            // A null parameter selects VisibleWhenAllTrue, which the default branches below
            // implement; any other parameter must be a boxed MultiBoolToVisibilityOption, since
            // this is an unboxing cast.
            var converterOption = parameter == null
                ? MultiBoolToVisibilityOption.VisibleWhenAllTrue
                : (MultiBoolToVisibilityOption)parameter;

            // Example with the default option: [true, UnsetValue] contains no false, so the result
            // is Visible, while [false, UnsetValue] gives Collapsed.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return converterOption switch
                {
                    MultiBoolToVisibilityOption.VisibleWhenOneTrue =>
                        values.Any(value => value!.Equals(true)) ? Visibility.Visible : Visibility.Collapsed,
                    MultiBoolToVisibilityOption.VisibleWhenOneFalse =>
                        values.Any(value => value!.Equals(false)) ? Visibility.Visible : Visibility.Collapsed,
                    MultiBoolToVisibilityOption.VisibleWhenAllFalse =>
                        values.Any(value => value!.Equals(true)) ? Visibility.Collapsed : Visibility.Visible,
                    _ =>
                        values.Any(value => value!.Equals(false)) ? Visibility.Collapsed : Visibility.Visible
                };
            }

            // Every value must be a boxed bool here; Cast unboxes lazily, inside each Any call
            // below.
            var bools = values.Cast<bool>();
                
            switch (converterOption)
            {
                case MultiBoolToVisibilityOption.VisibleWhenOneTrue:
                    return bools.Any(value => value) ? Visibility.Visible : Visibility.Collapsed;

                case MultiBoolToVisibilityOption.VisibleWhenAllFalse:
                    return bools.Any(value => value) ? Visibility.Collapsed : Visibility.Visible;

                case MultiBoolToVisibilityOption.VisibleWhenOneFalse:
                    return bools.Any(value => !value) ? Visibility.Visible : Visibility.Collapsed;

                default:
                    // Default all-true rule: [true, true] is Visible and [true, false] is
                    // Collapsed.
                    return bools.Any(value => !value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        [ExcludeFromCodeCoverage]
        private bool IsInDesignMode()
        {
            // Design mode is reported only when a main window exists and the designer says so; an
            // exception from the query counts as not in design mode.
            if (Application.Current?.MainWindow != null)
            {
                try
                {
                    return DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow);
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
    }
}
