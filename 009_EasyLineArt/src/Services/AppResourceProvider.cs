using System.Windows;
using EasyLineArt.Interfaces;

namespace EasyLineArt.Services
{
    /// <summary>
    /// Concrete implementation of IAppResourceProvider used to retrieve application resources.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class AppResourceProvider : IAppResourceProvider
    {
        /// <summary>
        /// Finds a resource in the current application's resource dictionary.
        /// Throws an exception if the resource is not found.
        /// </summary>
        /// <param name="resourceKey">The key of the resource to find.</param>
        /// <returns>The resource object.</returns>
        /// <exception cref="ResourceReferenceKeyNotFoundException">Thrown when the resource key is not found.</exception>
        public object FindResource(string resourceKey)
        {
            // Needs a running WPF Application, since Application.Current is null outside one. The
            // lookup walks the application and system resource dictionaries and throws when the
            // key is missing.
            return Application.Current.FindResource(resourceKey);
        }

        /// <summary>
        /// Attempts to find a resource in the current application's resource dictionary.
        /// Returns null if the resource is not found.
        /// </summary>
        /// <param name="resourceKey">The key of the resource to find.</param>
        /// <returns>The resource object, or null if not found.</returns>
        public object TryFindResource(string resourceKey)
        {
            // Same lookup as FindResource, but a missing key yields null instead of an exception,
            // so callers must check the result.
            return Application.Current.TryFindResource(resourceKey);
        }
    }
}
