/*
 * Abstraction for looking up application resources by string key.
 */
using System.Windows;

namespace EasyLineArt.Interfaces;

public interface IAppResourceProvider
{
    object FindResource(string resourceKey);
    object TryFindResource(string resourceKey);
}
