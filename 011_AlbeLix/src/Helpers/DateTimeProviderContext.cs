using System;
using System.Collections;
using System.Threading;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Allows you to overrule time for testing.<br/>
    /// Ensure to create a new <see cref="DateTimeProviderContext"/> for each test case.
    /// </summary>
    public sealed class DateTimeProviderContext : IDisposable
    {
        /// <summary>
        /// The <see cref="ThreadLocal{T}"/> <see cref="Stack"/> to maintain one <see cref="DateTimeProviderContext"/> stack per thread.
        /// </summary>
        private static readonly ThreadLocal<Stack> _threadScopeStack = new(() => new Stack());

        /// <summary>
        /// Internal flag for <see cref="IDisposable"/> implementation
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// The overruled time of this context/scope.
        /// </summary>
        public DateTime UtcNow { get; private set; }

        /// <summary>
        /// Gets the current <see cref="DateTimeProviderContext"/>.
        /// </summary>
        public static DateTimeProviderContext Current => _threadScopeStack.Value.Count == 0 ? null : _threadScopeStack.Value.Peek() as DateTimeProviderContext;

        /// <inheritdoc cref="DateTimeProviderContext(DateTime)"/>
        public DateTimeProviderContext() : this(DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Create a new <see cref="DateTimeProviderContext"/> with the specified time.
        /// </summary>
        public DateTimeProviderContext(DateTime utcNow)
        {
            UtcNow = utcNow;
            // The newest context is pushed and becomes Current until it is disposed.
            _threadScopeStack.Value.Push(this);
        }

        /// <summary>
        /// Allows passing time during testing.
        /// </summary>
        public void PassTime(TimeSpan timeSpan)
        {
            UtcNow = UtcNow.Add(timeSpan);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (!_disposedValue)
            {
                // Pop removes the top entry, so contexts must be disposed in reverse order of
                // creation, as nested using blocks do.
                _threadScopeStack.Value.Pop();
                _disposedValue = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
