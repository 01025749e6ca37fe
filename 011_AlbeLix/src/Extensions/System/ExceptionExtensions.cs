using global::System.Collections.Generic;

namespace AlbeLix.Extensions.System;

/// <summary>
/// Helpers for exceptions.
/// </summary>
public static class ExceptionExtensions
{
    /// <summary>
    /// The inner exceptions of the flattened <paramref name="exception"/>.
    /// </summary>
    public static IEnumerable<global::System.Exception> GetInnerExceptions(this global::System.AggregateException exception)
        => exception.Flatten().InnerExceptions;
}
