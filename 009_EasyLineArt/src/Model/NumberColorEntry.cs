/*
 * Observable palette entry whose number is fixed and whose color can be edited. Brush is built
 * anew from the current color on every read, and a Brush change notification is raised only when
 * setting Color actually changed the value.
 */
using System.Windows.Media;
using AlbeLix.ViewModels;

namespace EasyLineArt.Model;

/// <summary>
/// Number → color mapping for the coloring UI.
/// </summary>
public sealed class NumberColorEntry : BaseViewModel
{
    private Color _color;

    public NumberColorEntry(int number, Color color)
    {
        Number = number;
        _color = color;
    }

    public int Number { get; }

    public Color Color
    {
        get => _color;
        set
        {
            if (SetProperty(ref _color, value))
            {
                InvokePropertyChanged(nameof(Brush));
            }
        }
    }

    public SolidColorBrush Brush => new(_color);
}
