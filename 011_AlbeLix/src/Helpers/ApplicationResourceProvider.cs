using System;
using System.Windows;
using System.Windows.Resources;
using AlbeLix.Interfaces;

namespace AlbeLix.Helpers;

/// <summary>
/// Default implementation of <see cref="IAppResourceProvider"/> that uses <see cref="Application.FindResource"/> and <see cref="Application.GetResourceStream"/>.
/// </summary>
/// <inheritdoc />
public sealed class ApplicationResourceProvider : IAppResourceProvider
{
    /// <summary>
    /// FindResource throws when the key is not found, while TryFindResource returns null; both need
    /// Application.Current to be set.
    /// </summary>
    public object FindResource(object resourceKey)
    {
        return Application.Current.FindResource(resourceKey);
    }

    public StreamResourceInfo GetResourceStream(Uri uriResource)
    {
        // This is static and resolves pack URIs without going through Application.Current.
        return Application.GetResourceStream(uriResource);
    }

    public object TryFindResource(object resourceKey)
    {
        return Application.Current.TryFindResource(resourceKey);
    }
}
