namespace EasyLineArt.Model;

/// <summary>
/// Constants shared by the views and view models.
/// </summary>
public static class AppConstants
{
    /// <summary>
    /// Image file extensions the app opens, lower-case with the dot.
    /// </summary>
    public static readonly string[] SupportedImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".tiff" };
}
