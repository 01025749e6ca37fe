using System.Windows;

namespace AlbeLix.Interfaces;

/// <summary>
/// This interface allows to share window properties 
/// into testable layers (e.g. ViewModels).
/// </summary>
public interface IWindow
{
    /// <summary>
    /// Read-only; GeneralWindowCommand selects its target by this flag.
    /// </summary>
    bool IsActive { get; }         //See http://msdn.microsoft.com/en-us/library/system.windows.window.isactive.aspx for more details.
    WindowState WindowState { get; set; }
    /// <summary>
    /// Nullable to mirror Window.DialogResult; setting it on a non-modal window throws.
    /// </summary>
    bool? DialogResult { get; set; }
    /// <summary>
    /// Exposes the underlying WPF window for code that needs more than this interface.
    /// </summary>
    Window Window { get; }


    /// <summary>
    /// GeneralWindowCommand calls this after trying to set DialogResult to false.
    /// </summary>
    void Close();
}
