namespace EasyLineArt.Model.Enums;

/// <summary>
/// Sidebar view the user is currently looking at.
/// </summary>
public enum MainWindowView
{
    /// <summary>
    /// Of these, LiveMirror is the premium view.
    /// </summary>
    Home,
    Pattern,
    Image,
    Settings,
    LiveMirror,
    Dev
}
