/*
 * A parameterless ICommand that acts on the single active window from an IAppWindowProvider: it
 * closes, minimizes or toggles maximize, according to the Command property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;

namespace AlbeLix.Commands;

public enum WindowCommand
{
    Close,
    Minimize,
    ToggleMaximize
}

public sealed class GeneralWindowCommand : ICommand
{
    /// <summary>
    /// CanExecute is always true, so handlers are never stored or raised.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add
        {
        }
        remove
        {
        }
    }

    [ExcludeFromCodeCoverage]
    public GeneralWindowCommand()
        : this((IAppWindowProvider?)null)
    { }

    public WindowCommand Command { get; set; } = WindowCommand.Close;
    private readonly IAppWindowProvider _windowProvider;
    public GeneralWindowCommand(IAppWindowProvider windowProvider)
    {
        // A null provider falls back to ApplicationWindowProvider.Default.
        _windowProvider = windowProvider ?? ApplicationWindowProvider.Default;
    }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter)
    {
        var targetWindow = GetActiveWindow();
        if (targetWindow == null) return;

        switch (Command)
        {
            case WindowCommand.ToggleMaximize:
                // Toggle: Maximized goes to Normal, and any other state, including Minimized, goes
                // to Maximized.
                targetWindow.WindowState = targetWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                break;
            case WindowCommand.Minimize:
                targetWindow.WindowState = WindowState.Minimized;
                break;
            case WindowCommand.Close:
            default:
                try
                {
                    // Setting DialogResult before Close is only allowed on modal windows; the
                    // exception is swallowed so Close still runs.
                    targetWindow.DialogResult = false;
                }
                catch { } //Exception if window is non-modal, ignore.
                targetWindow.Close();
                break;
        }
    }

    private IWindow? GetActiveWindow()
    {
        // SingleOrDefault returns null when no window is active and throws when more than one is.
        var targetWindow = _windowProvider.Windows.SingleOrDefault(w => w.IsActive);
        return targetWindow;
    }
}
