using System;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Provides access to time for the whole application.<br/>
    /// If no <see cref="DateTimeProviderContext"/> is in scope it simply uses the current .NET <see cref="DateTime.UtcNow"/> for <see cref="UtcNow"/>.
    /// </summary>
    /// <remarks>
    /// Use <see cref="DateTimeProviderContext"/> in unit tests to get deterministic results.
    /// </remarks>
    public static class DateTimeProvider
    {
        /// <summary>
        /// Uses <see cref="DateTimeProviderContext.Current"/> if present otherwise returns <see cref="DateTime.UtcNow"/>.
        /// </summary>
        public static DateTime UtcNow => DateTimeProviderContext.Current == null ? DateTime.UtcNow : DateTimeProviderContext.Current.UtcNow;

        /// <summary>
        /// Uses <see cref="DateTimeProviderContext.Current"/> if present otherwise returns <see cref="DateTime.Now"/>.
        /// </summary>
        public static DateTime Now => UtcNow.ToLocalTime();

        /// <summary>
        /// Uses <see cref="DateTimeProviderContext.Current"/> if present otherwise returns <see cref="DateTime.Today"/>.
        /// </summary>
        public static DateTime Today => Now.Date;

        /// <summary>
        /// Uses <see cref="DateTimeProviderContext.Current"/> if present otherwise returns <see cref="DateTime.UtcNow"/>.Date.
        /// </summary>
        public static DateTime UtcToday => UtcNow.Date;
    }
}
