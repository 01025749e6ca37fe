/*
 * Defines an attachable boolean flag, false by default, that any element can carry; changing it on
 * a FrameworkElement makes WPF work out that element's Visibility again.
 */
using System.Windows;

namespace EasyLineArt.View.Controls
{
    public static class ProBadgeProperties
    {
        public static readonly DependencyProperty IsPremiumFeatureProperty =
            DependencyProperty.RegisterAttached(
                "IsPremiumFeature",
                typeof(bool),
                typeof(ProBadgeProperties),
                new PropertyMetadata(false, OnIsPremiumFeatureChanged));

        /// <summary>
        /// Objects that are not FrameworkElements keep the flag but get no Visibility refresh.
        /// </summary>
        private static void OnIsPremiumFeatureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // Recomputes the effective Visibility from its sources now, so a Visibility that
                // depends on this flag follows the change at once.
                element.InvalidateProperty(UIElement.VisibilityProperty);
            }
        }

        public static bool GetIsPremiumFeature(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPremiumFeatureProperty);
        }

        public static void SetIsPremiumFeature(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPremiumFeatureProperty, value);
        }
    }
}
