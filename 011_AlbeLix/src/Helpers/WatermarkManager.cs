/*
 * Attached properties that hold watermark settings: the text (default null), a move flag (default
 * true) and a foreground brush (default null). None has a change callback, so setting them only
 * stores values for templates or bindings that read them.
 */
using System.Windows;
using System.Windows.Media;

namespace AlbeLix.Helpers
{
    public static class WatermarkManager
    {
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached(
                "WatermarkText",
                typeof(string),
                typeof(WatermarkManager),
                new PropertyMetadata(null)
                );

        public static string GetWatermarkText(DependencyObject obj) => (string)obj.GetValue(WatermarkTextProperty);

        public static void SetWatermarkText(DependencyObject obj, string value) => obj.SetValue(WatermarkTextProperty, value);

        /// <summary>
        /// Defaults to true, so the flag is on for every element until it is set to false.
        /// </summary>
        public static readonly DependencyProperty MoveWatermarkProperty =
            DependencyProperty.RegisterAttached(
                "MoveWatermark",
                typeof(bool),
                typeof(WatermarkManager),
                new PropertyMetadata(true)
                );

        public static bool GetMoveWatermark(DependencyObject obj) => (bool)obj.GetValue(MoveWatermarkProperty);

        public static void SetMoveWatermark(DependencyObject obj, bool value) => obj.SetValue(MoveWatermarkProperty, value);
        /// <summary>
        /// The type is SolidColorBrush, so setting a different kind of brush, such as a gradient,
        /// is rejected by the property system.
        /// </summary>
        public static readonly DependencyProperty WatermarkForegroundProperty =
            DependencyProperty.RegisterAttached(
                "WatermarkForeground",
                typeof(SolidColorBrush),
                typeof(WatermarkManager),
                new PropertyMetadata(null)
                );

        public static void SetWatermarkForeground(DependencyObject obj, SolidColorBrush value) => obj.SetValue(WatermarkForegroundProperty, value);
    }
}
