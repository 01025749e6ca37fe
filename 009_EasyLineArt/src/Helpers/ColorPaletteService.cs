/*
 * Holds one fixed table of numbered palette colors and exposes it in two forms: a fresh observable
 * collection of number-to-color entries the coloring UI can edit, and a plain color array in table
 * order for swatch galleries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using EasyLineArt.Model;

namespace EasyLineArt.Helpers;

/// <summary>
/// The 20 numbered colors used by the coloring UI (numbers 7–26).
/// </summary>
public static class ColorPaletteService
{
    /// <summary>
    /// Both methods emit colors in this row order. Numbers run 7 to 26 with no gaps, and neither
    /// method reads the name field.
    /// </summary>
    private static readonly IReadOnlyList<(int Number, Color Color, string Name)> _definitions = new[]
    {
        (7, Color.FromRgb(255, 20, 147), "Deep Pink"),
        (8, Color.FromRgb(0, 206, 209), "Dark Turquoise"),
        (9, Color.FromRgb(255, 69, 0), "Orange Red"),
        (10, Color.FromRgb(50, 205, 50), "Lime Green"),
        (11, Color.FromRgb(30, 144, 255), "Dodger Blue"),
        (12, Color.FromRgb(255, 105, 180), "Hot Pink"),
        (13, Color.FromRgb(255, 215, 0), "Gold"),
        (14, Color.FromRgb(139, 0, 0), "Dark Red"),
        (15, Color.FromRgb(0, 128, 0), "Dark Green"),
        (16, Color.FromRgb(0, 0, 205), "Medium Blue"),
        (17, Color.FromRgb(255, 140, 0), "Dark Orange"),
        (18, Color.FromRgb(138, 43, 226), "Blue Violet"),
        (19, Color.FromRgb(0, 250, 154), "Medium Spring Green"),
        (20, Color.FromRgb(220, 20, 60), "Crimson"),
        (21, Color.FromRgb(64, 224, 208), "Turquoise"),
        (22, Color.FromRgb(255, 160, 122), "Light Salmon"),
        (23, Color.FromRgb(106, 90, 205), "Slate Blue"),
        (24, Color.FromRgb(255, 182, 193), "Light Pink"),
        (25, Color.FromRgb(0, 0, 0), "Black"),
        (26, Color.FromRgb(255, 255, 255), "White")
    };

    public static ObservableCollection<NumberColorEntry> CreatePaletteEntries()
    {
        // A new collection is built on each call, so editing an entry's Color changes neither
        // another caller's palette nor this table.
        var entries = new ObservableCollection<NumberColorEntry>();
        foreach (var (number, color, _) in _definitions)
        {
            entries.Add(new NumberColorEntry(number, color));
        }

        return entries;
    }

    /// <summary>Palette order (no number prefix) for swatch galleries.</summary>
    public static Color[] GetSwatchColors()
    {
        // The array is sized from the table, so adding a row needs no change here. Element i holds
        // row i's color, so index 0 is number 7's color.
        var colors = new Color[_definitions.Count];
        for (var i = 0; i < _definitions.Count; i++)
        {
            colors[i] = _definitions[i].Color;
        }

        return colors;
    }
}
