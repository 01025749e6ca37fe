/*
 * Contract for a message hub keyed by string token: callbacks are registered and unregistered per
 * token, and NotifyColleagues takes a token with an optional object argument.
 */
using System;

namespace PrinoTia.ViewModel.Mediator.Interfaces
{
    public interface IMediator
    {
        void Register(string token, Action<object> callback);
        void Unregister(string token, Action<object> callback);
        void NotifyColleagues(string token);
        void NotifyColleagues(string token, object args);
    }
}
