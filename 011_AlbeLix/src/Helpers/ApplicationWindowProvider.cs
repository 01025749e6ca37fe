/*
 * Exposes the WPF application's main window and its open windows through IWindow. Callers can then
 * read the active state, change the window state or dialog result and close windows without
 * touching Window directly. Windows that already implement IWindow are passed through as they are,
 * and the others get a thin wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AlbeLix.Interfaces;

namespace AlbeLix.Helpers;

/// <summary>
/// Default implementation of <see cref="IAppWindowProvider"/> that uses <see cref="Application.Windows"/>.
/// </summary>
/// <inheritdoc />
public sealed class ApplicationWindowProvider : IAppWindowProvider
{
    private readonly Application _application;

    /// <summary>
    /// Gets the default instance of <see cref="ApplicationWindowProvider"/>.
    /// </summary>
    public static IAppWindowProvider Default => _instance.Value;

    /// <summary>
    /// Created on the first read of Default, so it binds to whatever Application.Current is at that
    /// moment.
    /// </summary>
    private static readonly Lazy<IAppWindowProvider> _instance = new(() => new ApplicationWindowProvider(Application.Current));

    public ApplicationWindowProvider(Application application)
    {
        _application = application;
    }

    /// <inheritdoc />
    public IWindow MainWindow => _application.MainWindow == null ? null : GetAdapter(_application.MainWindow);
    
    /// <inheritdoc />
    public IEnumerable<IWindow> Windows => _application.Windows
        .OfType<Window>()
        .Select(w => GetAdapter(w));

    /// <summary>
    /// A new wrapper is created on every call, so two reads of the same window give distinct
    /// objects and should not be compared by reference.
    /// </summary>
    private static IWindow GetAdapter(Window window)
    {
        return window as IWindow ?? new WindowAdapter(window);
    }

    private sealed class WindowAdapter : IWindow {
        public Window Window => _window;

        private readonly Window _window;

        public WindowAdapter(Window window) {
            _window = window;
        }

        /// <inheritdoc />
        public bool IsActive => _window.IsActive;

        /// <inheritdoc />
        public WindowState WindowState { get => _window.WindowState; set => _window.WindowState = value; }

        /// <inheritdoc />
        public bool? DialogResult { get => _window.DialogResult; set => _window.DialogResult = value; }

        /// <inheritdoc />
        public void Close() => _window.Close();
    }
}
