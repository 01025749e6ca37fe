/*
 * Multi-binding converter that decides whether a premium badge is shown. Outside a restricted
 * build it always returns Collapsed. Otherwise values[0], read as a bool, starts the decision.
 * With two values, the DataContext of the element in values[1] can mark the item restricted. With
 * three values, a bool in values[2] replaces values[0]. The badge is visible when either result is
 * true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using EasyLineArt.Model;
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.View.Converters
{
    public sealed class PremiumProBadgeVisibilityConverter
        : IMultiValueConverter
    {
        #region IMultiValueConverter Implementation
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (!RestrictedFeatureLimits.IsRestrictedBuild)
            {
                return Visibility.Collapsed;
            }

            bool editingAllowedOrPro;
            bool isRestricted;

            // Any value that is not a bool, such as null or an unset binding value, counts as
            // false.
            if (values[0] is Boolean editingAllowedValue)
            {
                editingAllowedOrPro = editingAllowedValue;
            }
            else
            {
                editingAllowedOrPro = false;
            }

            isRestricted = false;

            // The number of bound values picks the mode; any other count uses values[0] alone.
            if (values.Length == 2)
            {
                var control = values[1] as FrameworkElement;

                if (control != null)
                {
                    var styleOption = control.DataContext as LineArtModelStyleOption;

                    if (styleOption != null)
                    {
                        // Restricted when the anime style is restricted or the stored generation
                        // count is over the limit. For example, an unrestricted style with the
                        // limit exceeded still shows the badge.
                        isRestricted =
                            RestrictedFeatureLimits.IsAnimeStyleRestricted(styleOption.LineArtModelStyle)
                            || RestrictedFeatureLimits.IsCustomImageGenerationAndPrintLimitExceeded(
                                App.Settings.CurrentGenerationCount);
                    }
                }
            }
            else if (values.Length == 3)
            {
                // If values[2] is not a bool, the result from values[0] stays in force.
                if (values[2] is Boolean iterationStepsPausedState)
                {
                    bool isPaused = iterationStepsPausedState;

                    editingAllowedOrPro = isPaused;
                }
            }

            bool visible = editingAllowedOrPro || isRestricted;

            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The converter is one-way; any attempt to convert back throws.
        /// </summary>
        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
