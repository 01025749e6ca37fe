/*
 * Settings for one processing run. The four get-only values come from the first constructor's
 * arguments or are copied from a LineArtModelStyleOption, and the settable fields are filled in
 * afterwards. Value and LineArtModelStyle are separate properties, and neither constructor sets
 * LineArtModelStyle, so it holds Contour, the enum's first member, until it is assigned. The
 * defaults are InvertOutput true, ColorCount 12 and an empty number-to-color map.
 */
using System.Collections.Generic;
using EasyLineArt.Model.Enums;

namespace EasyLineArt.Model.ImageProcessing;

public class ProcessingOptions
{
    public ProcessingOptions(LineArtModelStyle value, string displayName, string description, string previewImagePath = null)
    {
        Value = value;
        DisplayName = displayName;
        Description = description;
        PreviewImagePath = previewImagePath;
    }


    public ProcessingOptions(LineArtModelStyleOption styleOption)
    {
        Value = styleOption.LineArtModelStyle;
        DisplayName = styleOption.DisplayName;
        Description = styleOption.Description;
        PreviewImagePath = styleOption.PreviewImagePath;
    }


    public LineArtModelStyle Value { get; }
    public string DisplayName { get; }
    public string Description { get; }
    public string PreviewImagePath { get; }

    public string SourceImagePath { get; set; }
    public OutputMode Mode { get; set; }
    public bool InvertOutput { get; set; } = true;
    public LineArtModelStyle LineArtModelStyle { get; set; }
    public int ColorCount { get; set; } = 12;
    public Dictionary<int, uint> NumberColorMappings { get; set; } = new();
}
