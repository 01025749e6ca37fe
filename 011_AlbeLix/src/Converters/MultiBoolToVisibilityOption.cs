namespace AlbeLix.Converters;

/// <summary>
/// Defines the conversion behavior for multiple boolean values to a visibility value.
/// </summary>
public enum MultiBoolToVisibilityOption
{
    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when all Booleans are false.
    /// Result is <see cref="Visibility.Collapsed"/> when one or more Booleans are true.
    /// </summary>
    VisibleWhenAllFalse,

    /// <summary>
    /// Result is <see cref="Visibility.Visible"/> when all Booleans are true.
    /// Result is <see cref="Visibility.Collapsed"/> when one or more Booleans are false.
    /// </summary>
    VisibleWhenAllTrue,

    /// <summary>
    /// Result is <see cref="Visibility.Collapsed"/> when all Booleans are false.
    /// Result is <see cref="Visibility.Visible"/> when one or more Booleans are true.
    /// </summary>
    VisibleWhenOneTrue,

    /// <summary>
    /// Result is <see cref="Visibility.Collapsed"/> when all Booleans are true.
    /// Result is <see cref="Visibility.Visible"/> when one or more Booleans are false.
    /// </summary>
    VisibleWhenOneFalse
}
