using System.Windows;
using System.Collections.Generic;

namespace AlbeLix.Interfaces;

/// <summary>
/// This interface allows to move application window dependency injection 
/// into testable layers (e.g. ViewModels).
/// </summary>
public interface IAppWindowProvider
{
    /// <summary>
    /// See <see cref="Application.MainWindow"/> for more details.
    /// </summary>
    IWindow MainWindow { get; }

    /// <summary>
    /// Must yield at most one window with IsActive true, since GeneralWindowCommand uses
    /// SingleOrDefault on it.
    /// </summary>
    IEnumerable<IWindow> Windows { get; }
}
