/*
 * Reduces several Visibility bindings to one Visibility for a MultiBinding. A
 * MultiVisibilityToVisibilityOption parameter asks whether all, or at least one, of the inputs are
 * Visible, Collapsed or Hidden. Visible is returned in the designer and when there are no values.
 * When any binding is still unset, the at-least-one rules are checked with Equals, and every
 * all-of rule yields Collapsed because an unset entry can never match. Otherwise each value is
 * cast to Visibility and the chosen rule runs over the whole set.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;

namespace AlbeLix.Converters
{
    [ValueConversion(typeof(Visibility[]), typeof(Visibility))]
    public sealed class MultiVisibilityToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object?[]? values, Type targetType, object parameter, CultureInfo culture)
        {
            if (IsInDesignMode()) return Visibility.Visible;

            if (values == null || values.Length == 0)
            {
                return Visibility.Visible;
            }

            // A null parameter selects VisibleWhenAllVisible, which the default branches handle;
            // any other parameter must be a boxed MultiVisibilityToVisibilityOption.
            var converterOption = parameter == null
                ? MultiVisibilityToVisibilityOption.VisibleWhenAllVisible
                : (MultiVisibilityToVisibilityOption)parameter;

            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                // Example: [UnsetValue, Hidden] under VisibleWhenOneHidden finds a Hidden entry
                // and gives Visible; under VisibleWhenAllCollapsed or VisibleWhenAllHidden the
                // default arm gives Collapsed.
                return converterOption switch
                {
                    MultiVisibilityToVisibilityOption.VisibleWhenOneVisible =>
                        values.Any(value => value!.Equals(Visibility.Visible)) ? Visibility.Visible : Visibility.Collapsed,
                    MultiVisibilityToVisibilityOption.VisibleWhenOneCollapsed =>
                        values.Any(value => value!.Equals(Visibility.Collapsed)) ? Visibility.Visible : Visibility.Collapsed,
                    MultiVisibilityToVisibilityOption.VisibleWhenOneHidden =>
                        values.Any(value => value!.Equals(Visibility.Hidden)) ? Visibility.Visible : Visibility.Collapsed,
                    _ =>
                        Visibility.Collapsed
                };
            }

            // Every value must be a boxed Visibility here, or the lazy cast throws while Any
            // enumerates.
            var visibilityValues = values.Cast<Visibility>();
            switch (converterOption)
            {
                case MultiVisibilityToVisibilityOption.VisibleWhenOneVisible:
                    return visibilityValues.Any(value => value == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                    
                case MultiVisibilityToVisibilityOption.VisibleWhenAllCollapsed:
                    // All-of rules search for one mismatch: [Collapsed, Hidden] under
                    // VisibleWhenAllCollapsed finds Hidden and gives Collapsed, while [Collapsed,
                    // Collapsed] gives Visible.
                    return visibilityValues.Any(value => value != Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;

                case MultiVisibilityToVisibilityOption.VisibleWhenOneCollapsed:
                    return visibilityValues.Any(value => value == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
                    
                case MultiVisibilityToVisibilityOption.VisibleWhenAllHidden:
                    return visibilityValues.Any(value => value != Visibility.Hidden) ? Visibility.Collapsed : Visibility.Visible;
                    
                case MultiVisibilityToVisibilityOption.VisibleWhenOneHidden:
                    return visibilityValues.Any(value => value == Visibility.Hidden) ? Visibility.Visible : Visibility.Collapsed;
                    
                default:
                    // Default all-visible rule: [Visible, Visible] is Visible, and [Visible,
                    // Hidden] is Collapsed.
                    return visibilityValues.Any(value => value != Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        [ExcludeFromCodeCoverage]
        private bool IsInDesignMode()
        {
            // A main window must exist before the designer is asked, and a failed query counts as
            // not in design mode.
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
            else return false;
        }
    }
}
