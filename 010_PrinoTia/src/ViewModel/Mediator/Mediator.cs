using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.Mediator
{
    /// <summary>
    /// Token-based message hub. Callbacks are kept per token and called in registration order on
    /// the caller's thread.
    /// </summary>
    public sealed class Mediator : IMediator
    {
        #region Variables

        private readonly IDictionary<string, List<Action<object>>> PlDict = new Dictionary<string, List<Action<object>>>();

        #endregion

        public void Register(string token, Action<object> callback)
        {
            if (!PlDict.ContainsKey(token))
            {
                List<Action<object>> list = new()
                {
                    callback
                };
                PlDict.Add(token, list);
            }
            else
            {
                // A callback counts as a duplicate when target and method both match, so each
                // instance of a class can register its own handler under the same token.
                bool flag = false;
                foreach (Action<object> current in PlDict[token])
                    if (current == callback)
                        flag = true;
                if (!flag)
                    PlDict[token].Add(callback);
            }
        }

        /// <summary>
        /// Removal uses delegate equality, which needs the same target and method, like the
        /// duplicate check in Register.
        /// </summary>
        public void Unregister(string token, Action<object> callback)
        {
            if (PlDict.ContainsKey(token))
                PlDict[token].Remove(callback);
        }

        public void NotifyColleagues(string token)
        {
            NotifyColleagues(token, null);
        }

        public void NotifyColleagues(string token, object args)
        {
            if (PlDict.ContainsKey(token))
            {
                // A callback that registers or unregisters on the same token during notification
                // changes the list while it is being iterated, which throws.
                foreach (Action<object> current in PlDict[token])
                {
                    current(args);
                }
            }
        }
    }
}
