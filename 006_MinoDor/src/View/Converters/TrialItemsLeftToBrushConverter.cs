/*
 * Picks a brush for a trial counter from application resources, keyed by the colour target,
 * whether items remain, and whether that target paints a background or a foreground.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MinoDor.View.Converters
{
    [ValueConversion(typeof(int), typeof(Brush), ParameterType = typeof(TrialColorTarget))]
    public class TrialItemsLeftToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is not int itemsLeft)
                return null;

            // Need to check for count <= 0 because the Core TrialMode instance could be < 0
            var state = "Active";
            if (itemsLeft <= 0)
            {
                state = "Expired";
            }

            // A missing or wrongly typed parameter falls back to ItemsLeft.
            if (parameter is not TrialColorTarget colorTarget)
                colorTarget = TrialColorTarget.ItemsLeft;

            var targetElement = colorTarget == TrialColorTarget.ProgressBar
                                || colorTarget == TrialColorTarget.Header
                                || colorTarget == TrialColorTarget.Divider
                ? "Background"
                : "Foreground";

            // Example: 0 items with Header gives "TrialScreen.Header.Expired.Background"; 3 items
            // with no parameter gives "TrialScreen.ItemsLeft.Active.Foreground". FindResource
            // throws on a missing key, so Black covers only a resource that is not a Brush.
            var resource = $"TrialScreen.{colorTarget}.{state}.{targetElement}";

            var brush = Application.Current.FindResource(resource) as Brush;

            return brush ?? Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
