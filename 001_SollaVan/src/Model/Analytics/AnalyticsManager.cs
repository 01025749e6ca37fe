/*
 * Routes analytics calls to an IRemoteAnalyticsService supplied at construction. Identify forwards
 * the email unchanged, while Track throws NotSupportedException for any command and parameters.
 */
using System;
using SollaVan.Model.Analytics.Interfaces;
using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics
{
    public class AnalyticsManager : IAnalyticsManager
    {
        /// <summary>
        /// Set only by the constructor and never null-checked before use.
        /// </summary>
        private IRemoteAnalyticsService _remoteAnalyticsService;

        public AnalyticsManager(IRemoteAnalyticsService remoteAnalyticsService)
        {
            _remoteAnalyticsService = remoteAnalyticsService;
        }

        public void Identify(string userEmail)
        {
            _remoteAnalyticsService.Identify(userEmail);
        }

        public void Track(string command, string[] parameters)
        {
            throw new NotSupportedException();
        }
    }
}
