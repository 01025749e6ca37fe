namespace AlbeLix.Converters;

/// <summary>
/// Comparison strategy for visibility conversion. 
/// </summary>
public enum Option
{
    /// <summary>
    /// Converts Booleans to <see cref="Visibility.Hidden"/>, or <see cref="Visibility.Visible"/> when false.
    /// </summary>
    ToBoolHidden,
    /// <summary>
    /// Converts Booleans to <see cref="Visibility.Collapsed"/>, or <see cref="Visibility.Visible"/> when false.
    /// </summary>
    ToBoolCollapsed,
    /// <summary>
    /// Converts inversed Booleans to <see cref="Visibility.Hidden"/>, or <see cref="Visibility.Visible"/> when false.
    /// </summary>
    ToInverseBoolHidden,
    /// <summary>
    /// Converts inversed Booleans to <see cref="Visibility.Collapsed"/>, or <see cref="Visibility.Visible"/> when false.
    /// </summary>
    ToInverseBoolCollapsed,
    /// <summary>
    /// Converts non-null values to <see cref="Visibility.Hidden"/>, or <see cref="Visibility.Visible"/> when null.
    /// </summary>
    ToCounterToNullHidden,
    /// <summary>
    /// Converts non-null values to <see cref="Visibility.Collapsed"/>, or <see cref="Visibility.Visible"/> when null.
    /// </summary>
    ToCounterToNullCollapsed,
    /// <summary>
    /// Converts non-null values to <see cref="Visibility.Visible"/>, or <see cref="Visibility.Collapsed"/> when null.
    /// </summary>
    ToCounterToNullVisible,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when null, or <see cref="Visibility.Visible"/> when not null.
    /// </summary>
    ToNullHidden,
    /// <summary>
    /// Converts values to <see cref="Visibility.Collapsed"/> when null, or <see cref="Visibility.Visible"/> when not null.
    /// </summary>
    ToNullCollapsed,
    /// <summary>
    /// Converts values to <see cref="Visibility.Visible"/> when null, or <see cref="Visibility.Collapsed"/> when not null.
    /// </summary>
    ToNullVisible,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when null or Empty, or <see cref="Visibility.Visible"/> when not empty.
    /// </summary>
    ToNullOrEmptyHidden,
    /// <summary>
    /// Converts values to <see cref="Visibility.Collapsed"/> when null or Empty, or <see cref="Visibility.Visible"/> when not empty.
    /// </summary>
    ToNullOrEmptyCollapsed,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when null or Whitespace, or <see cref="Visibility.Visible"/> when not Whitespace.
    /// </summary>
    ToNullOrWhitespaceHidden,
    /// <summary>
    /// Converts values to <see cref="Visibility.Collapsed"/> when null or Whitespace, or <see cref="Visibility.Visible"/> when not Whitespace.
    /// </summary>
    ToNullOrWhitespaceCollapsed,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when Whitespace, or <see cref="Visibility.Visible"/> when not null or Empty.
    /// </summary>
    ToInverseNullOrWhitespaceHidden,
    /// <summary>
    /// Converts values to <see cref="Visibility.Collapsed"/> when null, Empty or Whitespace, or <see cref="Visibility.Visible"/> when not null or Whitespace.
    /// </summary>
    ToInverseNullOrWhitespaceCollapsed,
    /// <summary>
    /// Converts <see cref="Visibility.Visible"/> to <see cref="Visibility.Hidden"/>.
    /// </summary>
    ToInverseVisibilityHidden,
    /// <summary>
    /// Converts <see cref="Visibility.Visible"/> to <see cref="Visibility.Collapsed"/>.
    /// </summary>
    ToInverseVisibilityCollapsed,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when not equal to 1, or <see cref="Visibility.Visible"/> when equal to 1.
    /// </summary>
    ToCounterToOne,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when less than 1, or <see cref="Visibility.Visible"/> when 1 or greater.
    /// </summary>
    ToCounterToOneOrHigher,
    /// <summary>
    /// Converts values to <see cref="Visibility.Hidden"/> when less than 2, or <see cref="Visibility.Visible"/> when 2 or greater.
    /// </summary>
    ToCounterToTwoOrHigher,
    /// <summary>
    /// Converts Boolean to <see cref="Visibility.Visible"/> when Boolean is <see cref="null"/> or <see cref="true"/>, otherwise <see cref="Visibility.Collapsed"/>.
    /// </summary>
    ToNullVisibleElseCollapsed
}
