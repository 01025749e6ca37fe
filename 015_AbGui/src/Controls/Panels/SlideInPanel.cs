/*
 * Shows one child of the grid at a time. Each child that is a FrameworkElement whose Name equals
 * SelectedView is made Visible, and every other child is Collapsed. Visibility is recomputed when
 * SelectedView changes and whenever children are added or removed, so a child added later starts
 * hidden unless its name matches.
 */
using System.Windows;
using System.Windows.Controls;

namespace AbGui.Controls.Panels
{
    /// <summary>
    /// Shows only the child whose name equals <see cref="SelectedView"/>.
    /// </summary>
    public class SlideInPanel : Grid
    {
        public static readonly DependencyProperty SelectedViewProperty = DependencyProperty.Register(
            nameof(SelectedView), typeof(string), typeof(SlideInPanel),
            new PropertyMetadata(null, (d, e) => ((SlideInPanel)d).UpdateVisibility()));

        public string SelectedView
        {
            get => (string)GetValue(SelectedViewProperty);
            set => SetValue(SelectedViewProperty, value);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            foreach (UIElement child in Children)
            {
                // Children that are not FrameworkElements have no name to compare, so they are
                // always collapsed. If several children share the selected name, all of them are
                // shown.
                child.Visibility = child is FrameworkElement element && element.Name == SelectedView
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
    }
}
