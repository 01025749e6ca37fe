using System;
using System.Windows;
using System.Windows.Resources;

namespace AlbeLix.Interfaces;

/// <summary>
/// This interface is used for testability of the app resources provider, typically the app itself.
/// </summary>
public interface IAppResourceProvider
{
    /// <summary>
    /// See <see cref="FrameworkElement.FindResource(object)"/> for further details.
    /// </summary>
    /// <param name="resourceKey">The resource name</param>
    object FindResource(object resourceKey);

    /// <summary>
    /// See <see cref="FrameworkElement.TryFindResource(object)"/> for further details.
    /// </summary>
    /// <param name="resourceKey">The resource name</param>
    object TryFindResource(object resourceKey);

    /// <summary>
    /// See <see cref="Application.GetResourceStream(Uri)"/> for further details.
    /// </summary>
    /// <param name="uriResource">The resource Uri</param>
    StreamResourceInfo GetResourceStream(Uri uriResource);
}
