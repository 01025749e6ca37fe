/*
 * Chooses between a plain coloring page and paint-by-numbers output.
 */
namespace EasyLineArt.Model.ImageProcessing;

public enum OutputMode
{
    ColoringPage,
    PaintByNumbers
}
