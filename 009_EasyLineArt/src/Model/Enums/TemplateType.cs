namespace EasyLineArt.Model.Enums;

/// <summary>
/// Built-in drawing templates offered in the Pattern view.
/// </summary>
public enum TemplateType
{
    Mandala,
    GeometricPattern,
    Mosaic
}
