using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EasyLineArt.Model.Enums;
using EasyLineArt.Model.ImageProcessing;

namespace EasyLineArt.Interfaces;

public interface ITemplateGeneratorService
{
    /// <summary>
    /// The seed determines the generated layout, and size defaults to 600.
    /// </summary>
    Task<GeneratedTemplate> GenerateAsync(TemplateType type, int seed, int size = 600);

    /// <summary>
    /// Keys are region ids from the template's RegionMap.
    /// </summary>
    BitmapSource Colorize(GeneratedTemplate template, System.Collections.Generic.IDictionary<int, Color> regionColors);

    /// <summary>
    /// Build an interactive region template directly from a raster image so we
    /// can reuse the Pattern tab's coloring UX on user-provided images.
    /// </summary>
    Task<GeneratedTemplate> BuildTemplateFromImageAsync(BitmapSource image);
}
