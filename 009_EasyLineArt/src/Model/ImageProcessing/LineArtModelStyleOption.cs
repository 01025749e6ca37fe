/*
 * Immutable descriptor that pairs a style with its display name, description and optional preview
 * image path. ProcessingOptions can copy all four values from it.
 */
using EasyLineArt.Model.Enums;

namespace EasyLineArt.Model.ImageProcessing;

public sealed class LineArtModelStyleOption(
    LineArtModelStyle lineArtModelStyle,
    string displayName,
    string description,
    string previewImagePath = null)
{
    public LineArtModelStyle LineArtModelStyle { get; } = lineArtModelStyle;
    public string DisplayName { get; } = displayName;
    public string Description { get; } = description;
    public string PreviewImagePath { get; } = previewImagePath;
}
