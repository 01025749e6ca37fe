/*
 * The service that SollaVanFacade.Compose builds. Its Identify throws NotSupportedException for
 * every email, so facade Identify calls end in that exception.
 */
using System;
using SollaVan.Model.Analytics.Remote.Interfaces;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    public class RemoteAnalyticsService : IRemoteAnalyticsService
    {
        public void Identify(string userEmail)
        {
            throw new NotSupportedException();
        }
    }
}
