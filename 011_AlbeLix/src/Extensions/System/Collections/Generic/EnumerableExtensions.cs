using global::System.Collections.Generic;

namespace AlbeLix.Extensions.System.Collections.Generic;

/// <summary>
/// Neighbour lookups in sequences.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// The element after the first occurrence of <paramref name="item"/>, or <paramref name="defaultValue"/>.
    /// </summary>
    public static T NextOrDefault<T>(this IEnumerable<T> source, T item, T defaultValue)
    {
        var found = false;
        foreach (var element in source)
        {
            if (found)
                return element;
            found = EqualityComparer<T>.Default.Equals(element, item);
        }

        return defaultValue;
    }

    /// <summary>
    /// The element before the first occurrence of <paramref name="item"/>, or <paramref name="defaultValue"/>.
    /// </summary>
    public static T PreviousOrDefault<T>(this IEnumerable<T> source, T item, T defaultValue)
    {
        var previous = defaultValue;
        foreach (var element in source)
        {
            if (EqualityComparer<T>.Default.Equals(element, item))
                return previous;
            previous = element;
        }

        return defaultValue;
    }
}
