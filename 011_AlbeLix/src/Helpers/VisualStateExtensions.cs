/*
 * Attached DataTemplate properties for visual states. Setting VisualStateFromTemplate on a
 * FrameworkElement instantiates the template, replaces the element's visual state groups with the
 * groups declared on the template's root, and forces a layout pass. VisualStateGroupTemplate only
 * stores a template and has no change callback.
 */
using System.Collections;
using System.Windows;

namespace AlbeLix.Helpers
{
    public static class VisualStateExtensions
    {
        public static readonly DependencyProperty VisualStateGroupTemplateProperty =
            DependencyProperty.RegisterAttached("VisualStateGroupTemplate",
                                                typeof(DataTemplate),
                                                typeof(VisualStateExtensions),
                                                new PropertyMetadata(null));

        public static void SetVisualStateGroupTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateGroupTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateGroupTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateGroupTemplateProperty);
        }

        /// <summary>
        /// Each change of this value runs VisualStateFromTemplateChanged.
        /// </summary>
        public static readonly DependencyProperty VisualStateFromTemplateProperty =
            DependencyProperty.RegisterAttached("VisualStateFromTemplate",
                                                typeof(DataTemplate),
                                                typeof(VisualStateExtensions),
                                                new PropertyMetadata(null, VisualStateFromTemplateChanged));

        public static void SetVisualStateFromTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateFromTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateFromTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateFromTemplateProperty);
        }

        /// <summary>
        /// Elements that are not FrameworkElements are ignored.
        /// </summary>
        private static void VisualStateFromTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                IList visualStateGroups = VisualStateManager.GetVisualStateGroups(fe);
                if (visualStateGroups != null)
                {
                    var newValue = (DataTemplate)e.NewValue;
                    // LoadContent builds a fresh copy of the template's root every time. The root
                    // must be a FrameworkElement or the cast throws; a null template returns here
                    // without touching anything.
                    var newFe = (FrameworkElement)newValue?.LoadContent();
                    if (newFe == null)
                        return;

                    IList newVisualsStateGroups = VisualStateManager.GetVisualStateGroups(newFe);

                    // A template root without groups leaves the element's existing groups in
                    // place.
                    if (newVisualsStateGroups != null && newVisualsStateGroups.Count > 0)
                    {
                        // Clears first, so the element ends up with only the template's groups, in
                        // the template's order.
                        visualStateGroups.Clear();
                        foreach (var visualState in newVisualsStateGroups)
                        {
                            visualStateGroups.Add(visualState);
                        }
                    }
                }
                // Runs whether or not groups were replaced, as long as a template was loaded.
                fe.UpdateLayout();
            }
        }
    }
}
