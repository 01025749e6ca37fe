using global::System.Windows;
using global::System.Windows.Media;

namespace AlbeLix.Extensions.System.Windows;

/// <summary>
/// Visual tree helpers.
/// </summary>
public static class DependencyObjectExtensions
{
    /// <summary>
    /// The first descendant of type <typeparamref name="T"/> whose name is <paramref name="name"/> (any name when null), depth first.
    /// </summary>
    public static T FindFirstVisualChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T element && (name == null || element.Name == name))
                return element;
            var found = child.FindFirstVisualChild<T>(name);
            if (found != null)
                return found;
        }

        return null;
    }
}
