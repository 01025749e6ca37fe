// Working replacement for the Easy.MessageHub NuGet package (not served here): only the members
// EasyLineArt calls. Publish delivers synchronously, on the publishing thread, to every handler
// subscribed to the message's type (or a base type / interface of it).
using System;
using System.Collections.Generic;

namespace Easy.MessageHub
{
    /// <summary>
    /// A synchronous publish / subscribe hub.
    /// </summary>
    public interface IMessageHub
    {
        void Publish<T>(T message);

        Guid Subscribe<T>(Action<T> action);
    }

    /// <summary>
    /// Default <see cref="IMessageHub"/>; handlers run in subscription order.
    /// </summary>
    public sealed class MessageHub : IMessageHub
    {
        private readonly List<(Guid Token, Type Type, Action<object> Handler)> _subscriptions = new();
        private readonly object _lock = new();

        public void Publish<T>(T message)
        {
            List<(Guid Token, Type Type, Action<object> Handler)> snapshot;
            lock (_lock)
            {
                // A copy, so handlers may subscribe or publish again while this runs.
                snapshot = new List<(Guid, Type, Action<object>)>(_subscriptions);
            }

            var messageType = message?.GetType() ?? typeof(T);
            foreach (var subscription in snapshot)
            {
                if (subscription.Type.IsAssignableFrom(messageType))
                {
                    subscription.Handler(message);
                }
            }
        }

        public Guid Subscribe<T>(Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var token = Guid.NewGuid();
            lock (_lock)
            {
                _subscriptions.Add((token, typeof(T), m => action((T)m)));
            }

            return token;
        }
    }
}
