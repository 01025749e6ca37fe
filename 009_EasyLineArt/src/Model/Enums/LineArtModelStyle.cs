/*
 * Line-art model styles; Anime is gated in restricted builds.
 */
namespace EasyLineArt.Model.Enums;

public enum LineArtModelStyle
{
    Contour,
    Opaque,
    Anime,
    Original
}
