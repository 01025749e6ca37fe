using System.Windows;
using System.Windows.Controls;

namespace AlbeLix.Helpers;

/// <summary>
/// Provides attached properties with glyph services.
/// </summary>
public static class GlyphManager
{
    /// <summary>
    /// Identifies the Glyph dependency property.
    /// </summary>
    public static readonly DependencyProperty GlyphProperty =
        DependencyProperty.RegisterAttached("Glyph", typeof(DataTemplate), typeof(GlyphManager), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the Glyph style dependency property.
    /// </summary>
    public static readonly DependencyProperty GlyphStyleProperty =
        DependencyProperty.RegisterAttached("GlyphStyle", typeof(Style), typeof(GlyphManager), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the caption style dependency property.
    /// </summary>
    public static readonly DependencyProperty CaptionStyleProperty =
        DependencyProperty.RegisterAttached("CaptionStyle", typeof(Style), typeof(GlyphManager), new PropertyMetadata(null));

    /// <summary>
    /// Gets the data template of the specified <paramref name="obj"/> that provides a glyph for the specified <paramref name="obj"/>.
    /// </summary>
    /// <param name="obj">The <see cref="DependencyObject"/> to get the glyph of.</param>
    /// <returns>Returns the glyph of the specified <paramref name="obj"/>.</returns>
    [AttachedPropertyBrowsableForType(typeof(Control))]
    public static DataTemplate GetGlyph(DependencyObject obj) => (DataTemplate)obj.GetValue(GlyphProperty);

    /// <summary>
    /// Sets the glyph of the specified <see cref="DependencyObject"/>.
    /// </summary>
    /// <param name="obj"><see cref="DependencyObject"/> to set glyph of.</param>
    /// <param name="value"><see cref="DataTemplate"/> that represents the glyph.</param>
    public static void SetGlyph(DependencyObject obj, DataTemplate value) => obj.SetValue(GlyphProperty, value);

    /// <summary>
    /// Gets the style of the glyph of the specified <see cref="DependencyObject"/>.
    /// </summary>
    /// <param name="obj">The <see cref="DependencyObject"/> to get the glyph style of.</param>
    /// <returns>Returns the style of the glyph of the specified <paramref name="obj"/>.</returns>
    [AttachedPropertyBrowsableForType(typeof(Control))]
    public static Style GetGlyphStyle(DependencyObject obj) => (Style)obj.GetValue(GlyphStyleProperty);

    /// <summary>
    /// Sets the glyph style of the specified <see cref="DependencyObject"/>.
    /// </summary>
    /// <param name="obj"><see cref="DependencyObject"/> to set glyph style of.</param>
    /// <param name="value"><see cref="Style"/> to set.</param>
    public static void SetGlyphStyle(DependencyObject obj, Style value) => obj.SetValue(GlyphStyleProperty, value);

    /// <summary>
    /// Gets the style of the caption of the specified <see cref="DependencyObject"/>.
    /// </summary>
    /// <param name="obj">The <see cref="DependencyObject"/> to get the caption style of.</param>
    /// <returns>Returns the style of the caption of the specified <paramref name="obj"/>.</returns>
    [AttachedPropertyBrowsableForType(typeof(Control))]
    public static Style GetCaptionStyle(DependencyObject obj) => (Style)obj.GetValue(CaptionStyleProperty);

    /// <summary>
    /// Sets the caption style of the specified <see cref="DependencyObject"/>.
    /// </summary>
    /// <param name="obj"><see cref="DependencyObject"/> to set caption style of.</param>
    /// <param name="value"><see cref="Style"/> to set.</param>
    public static void SetCaptionStyle(DependencyObject obj, Style value) => obj.SetValue(CaptionStyleProperty, value);
}
