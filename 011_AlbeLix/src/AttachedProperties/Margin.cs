/*
 * Attached properties that change a FrameworkElement's Margin one side or one axis at a time. Each
 * Set call stores the attached value, and WPF then runs the change callback. The callback reads
 * the element's current Margin, puts the new value on the sides tied to that property and writes
 * back a new Thickness. The element's Margin is the only shared state, so the last change to a
 * side wins: Horizontal=10 then Left=4 gives Left 4 and Right 10. On an object that is not a
 * FrameworkElement the value is stored but no margin changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeLix.AttachedProperties;

/// <summary>
/// Attached properties to FrameworkElement to control margin on all 4 sides.
/// </summary>
public static class Margin
{
    //Single sides.
    //Register attached property to FrameworkElement for left side
    public static readonly DependencyProperty LeftProperty =
        DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSingleMarginChanged));

    /// <summary>
    /// The Get/Set pairs follow the WPF attached-property naming pattern that XAML uses for
    /// Margin.Left and the others. Setting 0 while the stored value is still the default 0 raises
    /// no callback, so an existing margin on that side is kept.
    /// </summary>
    public static void SetLeft(DependencyObject obj, double value) => obj.SetValue(LeftProperty, value);

    public static double GetLeft(DependencyObject obj) => (double)obj.GetValue(LeftProperty);

    // Register attached property to FrameworkElement for top side
    public static readonly DependencyProperty TopProperty =
        DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSingleMarginChanged));

    public static void SetTop(DependencyObject obj, double value) => obj.SetValue(TopProperty, value);

    public static double GetTop(DependencyObject obj) => (double)obj.GetValue(TopProperty);

    // Register attached property to FrameworkElement for right side
    public static readonly DependencyProperty RightProperty =
        DependencyProperty.RegisterAttached("Right", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSingleMarginChanged));

    public static void SetRight(DependencyObject obj, double value) => obj.SetValue(RightProperty, value);

    public static double GetRight(DependencyObject obj) => (double)obj.GetValue(RightProperty);

    // Register attached property to FrameworkElement for bottom side
    public static readonly DependencyProperty BottomProperty =
        DependencyProperty.RegisterAttached("Bottom", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSingleMarginChanged));

    public static void SetBottom(DependencyObject obj, double value) => obj.SetValue(BottomProperty, value);

    public static double GetBottom(DependencyObject obj) => (double)obj.GetValue(BottomProperty);

    // Register attached property to FrameworkElement for horizontal (left and right sides identical)
    public static readonly DependencyProperty HorizontalProperty =
        DependencyProperty.RegisterAttached("Horizontal", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSymmetricMarginChanged));

    /// <summary>
    /// Horizontal and Vertical share OnSymmetricMarginChanged, where one value fills two opposite
    /// sides.
    /// </summary>
    public static double GetHorizontal(DependencyObject obj) => (double)obj.GetValue(HorizontalProperty);

    public static void SetHorizontal(DependencyObject obj, double value) => obj.SetValue(HorizontalProperty, value);

    // Register attached property to FrameworkElement for vertical (top and bottom sides identical)
    public static readonly DependencyProperty VerticalProperty =
        DependencyProperty.RegisterAttached("Vertical", typeof(double), typeof(Margin),
            new PropertyMetadata((double)0, OnSymmetricMarginChanged));

    public static double GetVertical(DependencyObject obj) => (double)obj.GetValue(VerticalProperty);

    public static void SetVertical(DependencyObject obj, double value) => obj.SetValue(VerticalProperty, value);

    // Callback for symmetric margin changes (horizontal or vertical)
    private static void OnSymmetricMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        double newValue = (double)e.NewValue;
        // The callback is shared, so it tells the properties apart by their registered name
        // string, which must match the comparisons below.
        string propertyName = e.Property.Name;

        if (d is FrameworkElement element)
        {
            // Thickness is a struct, so this is a copy; the margin changes only when a new
            // Thickness is assigned to element.Margin.
            Thickness currentMargin = element.Margin;
            // Example: with Margin (1,2,3,4), setting Vertical to 8 gives (1,8,3,8), and setting
            // Horizontal to 5 gives (5,2,5,4).
            element.Margin = new Thickness(
                propertyName == "Horizontal" ? newValue : currentMargin.Left,
                propertyName == "Vertical" ? newValue : currentMargin.Top,
                propertyName == "Horizontal" ? newValue : currentMargin.Right,
                propertyName == "Vertical" ? newValue : currentMargin.Bottom
            );
        }
    }

    // Callback for single margin changes
    private static void OnSingleMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        double newValue = (double)e.NewValue;
        string propertyName = e.Property.Name;

        if (d is FrameworkElement element)
        {
            Thickness currentMargin = element.Margin;
            // Only the side whose name matches takes newValue; for example, Margin (1,2,3,4) with
            // Top set to 9 becomes (1,9,3,4).
            element.Margin = new Thickness(
                propertyName == "Left" ? newValue : currentMargin.Left,
                propertyName == "Top" ? newValue : currentMargin.Top,
                propertyName == "Right" ? newValue : currentMargin.Right,
                propertyName == "Bottom" ? newValue : currentMargin.Bottom
            );
        }
    }
}
