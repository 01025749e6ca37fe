/*
 * A template's size, a flat array of region ids, and the highest id used.
 */
namespace EasyLineArt.Model.ImageProcessing;

public sealed class GeneratedTemplate
{
    public const int RegionCount = 6;

    public int Width { get; set; }
    public int Height { get; set; }
    public int[] RegionMap { get; set; }
    public int MaxRegionId { get; set; }
}
