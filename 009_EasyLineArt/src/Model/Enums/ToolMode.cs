/*
 * Tool choices for the editor: fill, brush or erase.
 */
namespace EasyLineArt.Model.Enums;

public enum ToolMode
{
    Fill,
    Brush,
    Erase
}
