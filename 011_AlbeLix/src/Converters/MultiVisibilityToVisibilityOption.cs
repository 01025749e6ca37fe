namespace AlbeLix.Converters;

/// <summary>
/// Defines the conversion behavior for multiple values to Visibility values.
/// </summary>
public enum MultiVisibilityToVisibilityOption
{
    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Visible"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Collapsed"/> or <see cref="Visibility.Hidden"/>.
    /// </summary>
    VisibleWhenAllVisible,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Visible"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Collapsed"/> or <see cref="Visibility.Hidden"/>.
    /// </summary>
    VisibleWhenOneVisible,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Collapsed"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Visible"/> or <see cref="Visibility.Hidden"/>.
    /// </summary>
    VisibleWhenAllCollapsed,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Collapsed"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Visible"/> or <see cref="Visibility.Hidden"/>.
    /// </summary>
    VisibleWhenOneCollapsed,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Hidden"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Visible"/> or <see cref="Visibility.Collapsed"/>.
    /// </summary>
    VisibleWhenAllHidden,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when any <see cref="Visibility"/> value is <see cref="Visibility.Hidden"/>.
    /// Result is <see cref="Visibility.Collapsed"/> when all <see cref="Visibility"/> values are <see cref="Visibility.Visible"/> or <see cref="Visibility.Collapsed"/>.
    /// </summary>
    VisibleWhenOneHidden
}
