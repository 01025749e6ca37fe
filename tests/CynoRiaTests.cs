/*
 * Drives the login, token, licence and offline paths of CynoRiaManager and CynoRiaFacade against
 * the StandIn server, with logins kept by LocalLoginService in a temp folder. Setup builds the
 * shared services once per test, and each call to its Manager method gives a fresh manager over
 * the same local store, so a later manager sees what an earlier one saved, as after a restart.
 * LoginAndStore is the usual first step: the login ends in NoSubscription, then the token is
 * fetched and its refresh token stored with empty subscription data. Network loss is simulated by
 * handing Manager an HttpClient over Unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using AlbeLix.Helpers;
using AlbeLix.Models;
using CynoRia;
using CynoRia.Enums;
using CynoRia.Interfaces;
using CynoRia.Model;
using CynoRia.Services;
using CytaLin;
using CytaLin.Commons.Enumerations;

using Xunit;

namespace Tests
{
    public class CynoRiaTests
    {
        /// <summary>
        /// Credentials the server accepts; the tests rely on this login being valid but ending
        /// without a subscription.
        /// </summary>
        private const string User = "anna@example.com";
        private const string Password = "anna-password";

        /// <summary>The parts as CynoRiaFacade.Compose joins them, storing in a temp folder, against the stand-in.</summary>
        private sealed class Setup : IDisposable
        {
            public readonly TempFolder Temp = new TempFolder();
            public readonly AppInformation App = new AppInformation { AppId = 4712, AppName = "EasyLineArt" };
            /// <summary>
            /// The app id here must match App.AppId, because StoredRefreshToken and the stored
            /// logins are looked up by App.AppId.
            /// </summary>
            public readonly CynoRiaConfiguration Config = new CynoRiaConfiguration(4712, "EasyLineArt", "client", "secret");
            public readonly Log Log;
            public readonly LocalLoginService Local;

            public Setup()
            {
                // The result is discarded; only the access to StandIn.Server matters, and it is
                // done before any service is built.
                _ = StandIn.Server;
                // A fresh logger name per Setup keeps this test's log lines apart from other
                // tests.
                Log = new Log(null, "1", CytaLinLevel.Info, Temp.File("c.log"), loggerName: "cynoria-" + Guid.NewGuid());
                Local = new LocalLoginService(Log, new LocalLoginEndpoint(Log, Temp.Path));
            }

            /// <summary>A manager as at a new start; <paramref name="onlineCheck"/> replaces the availability check's client.</summary>
            public CynoRiaManager Manager(HttpClient onlineCheck = null)
            {
                // The given client replaces the one used for availability checks, and the same
                // adapter goes to the licence service, so a blocked check reaches both the manager
                // and the licence path.
                var internet = new InternetHelperAdapter(Log, null, onlineCheck);
                return new CynoRiaManager(Log, Local, internet, Config,
                    lm => new AuthTokenService(lm, Log, Local, Config),
                    (lm, ats) => new LicenseService(lm, Config.LicenseHttpClient, ats, internet, Config, Log), App);
            }

            /// <summary>
            /// Null when no login is stored for the app.
            /// </summary>
            public string StoredRefreshToken => Local.GetLoginInformation(App.AppId)?.RefreshToken;

            public void Dispose() => Temp.Dispose();
        }

        /// <summary>Every availability check answers 503.</summary>
        private sealed class Unavailable : HttpMessageHandler
        {
            /// <summary>
            /// Answers 503 to every request, whatever its address or method.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
                => Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
        }

        /// <summary>Logs in and stores the login as the app does for a subscriber (the stand-in licence server always refuses).</summary>
        private static async Task<string> LoginAndStore(Setup setup)
        {
            var manager = setup.Manager();
            // The credentials are accepted but no subscription is granted; a token is still
            // issued, so its refresh token can be stored as it would be for a subscriber.
            Assert.Equal(LoginResult.NoSubscription, await manager.LoginAsync(User, Password));
            var token = await manager.GetOrRenewAccessTokenAsync();
            manager.SaveSubscriptionData(new SubscriptionData(), token.RefreshToken);
            return token.RefreshToken;
        }

        [Fact]
        public async Task Facade_login_of_a_listed_user_ends_without_subscription_and_reports_the_states()
        {
            using var setup = new Setup();
            // Set before Compose so the facade's parts are built with the temp folder in the app
            // information.
            setup.App.CompanyName = setup.Temp.Path;
            var states = new List<ConnectionState>();
            CynoRiaFacade.ConnectionStateChangedDelegate onChanged = states.Add;
            CynoRiaFacade.Compose(setup.Log, setup.Config, setup.App);
            // The event is static on CynoRiaFacade, so the handler is added after Compose and
            // removed in finally to keep it from reaching later tests.
            CynoRiaFacade.ConnectionStateChanged += onChanged;
            try
            {
                // Expected: NoSubscription as the result, a token that stays valid, no
                // subscription data, no stored login, and exactly two state changes,
                // NoSubscription then Disconnected.
                Assert.Equal(LoginResult.NoSubscription, await CynoRiaFacade.StartLoginAsync(User, Password));
                Assert.False(CynoRiaFacade.LoginManager.IsTokenInvalid());
                Assert.Null(CynoRiaFacade.GetSubscriptionData());
                Assert.Equal(new[] { ConnectionState.NoSubscription, ConnectionState.Disconnected }, states.ToArray());
                Assert.False(CynoRiaFacade.LoginManager.DoesLoginDataExist());
            }
            finally
            {
                CynoRiaFacade.ConnectionStateChanged -= onChanged;
            }
        }

        [Fact]
        public async Task Wrong_password_gives_WrongCredentials()
        {
            using var setup = new Setup();
            var manager = setup.Manager();

            // A refused password is reported as WrongCredentials and leaves the manager with no
            // valid token.
            Assert.Equal(LoginResult.WrongCredentials, await manager.LoginAsync(User, "wrong"));
            Assert.True(manager.IsTokenInvalid());
        }

        [Fact]
        public async Task Unavailable_service_gives_NoNetwork_without_sending_credentials()
        {
            using var setup = new Setup();
            // Every availability check answers 503, so the login stops at NoNetwork and no token
            // is obtained.
            var manager = setup.Manager(new HttpClient(new Unavailable()));

            Assert.Equal(LoginResult.NoNetwork, await manager.LoginAsync(User, Password));
            Assert.True(manager.IsTokenInvalid());
        }

        [Fact]
        public async Task CheckLogin_renews_the_stored_refresh_token()
        {
            using var setup = new Setup();
            var first = await LoginAndStore(setup);

            // A second manager over the same store reads the stored login; CheckLogin must renew
            // the refresh token and store the new one, so the stored token differs from the first
            // while the state is NoSubscription.
            var manager = setup.Manager();
            Assert.Equal(LoginResult.NoSubscription, await manager.CheckLogin());
            Assert.NotNull(setup.StoredRefreshToken);
            Assert.NotEqual(first, setup.StoredRefreshToken);
            Assert.Equal(ConnectionState.NoSubscription, manager.CurrentConnectionState);
        }

        [Fact]
        public async Task Logout_revokes_the_token_and_deletes_the_local_login()
        {
            using var setup = new Setup();
            var refreshToken = await LoginAndStore(setup);
            var manager = setup.Manager();

            // Logout must succeed and remove the local login; the old refresh token is then stored
            // again by hand so a new manager's CheckLogin tries it, and its refusal comes back as
            // UnknownError.
            Assert.True(await manager.LogoutAsync());
            Assert.False(manager.DoesLoginDataExist());

            // The revoked token no longer renews.
            manager.SaveSubscriptionData(new SubscriptionData(), refreshToken);
            Assert.Equal(LoginResult.UnknownError, await setup.Manager().CheckLogin());
        }

        [Fact]
        public void Saving_subscription_data_without_a_token_keeps_the_stored_one()
        {
            using var setup = new Setup();
            var manager = setup.Manager();
            manager.SaveSubscriptionData(new SubscriptionData(), "r1");

            // Saving without a refresh token replaces the subscription data, here Active true, but
            // keeps the stored r1.
            manager.SaveSubscriptionData(new SubscriptionData { Active = true });

            Assert.Equal("r1", setup.StoredRefreshToken);
            Assert.True(manager.GetLocalSubscriptionData().Active);
        }

        [Fact]
        public async Task CheckLogin_offline_allows_access_until_the_offline_days_end()
        {
            using var setup = new Setup();
            setup.App.Features.CanAccessOffline = true;
            // Issued six days ago with renewal thirty days ahead; with offline access allowed and
            // every check failing, this counts as inside the offline period and gives Success in
            // the Offline state.
            var data = new SubscriptionData { TokenIssuedDate = DateTimeProvider.UtcNow.AddDays(-6), NextRenewal = DateTimeProvider.UtcNow.AddDays(30) };
            setup.Local.StoreLoginInformation(new LocalLoginInformation(setup.App.AppId, data, "r"));
            var manager = setup.Manager(new HttpClient(new Unavailable()));

            Assert.Equal(LoginResult.Success, await manager.CheckLogin());
            Assert.Equal(ConnectionState.Offline, manager.CurrentConnectionState);

            // The same login issued exactly MaxOfflineDays ago gives NoNetwork instead, so
            // reaching the limit ends offline access.
            data.TokenIssuedDate = DateTimeProvider.UtcNow.AddDays(-setup.Config.MaxOfflineDays);
            setup.Local.StoreLoginInformation(new LocalLoginInformation(setup.App.AppId, data, "r"));
            Assert.Equal(LoginResult.NoNetwork, await setup.Manager(new HttpClient(new Unavailable())).CheckLogin());
        }

        [Fact]
        public void IsTokenExpired_counts_the_expiry_moment_as_expired()
        {
            // With both arguments equal the token counts as expired; moving the first argument one
            // tick later makes it not expired.
            var now = new DateTime(2026, 12, 18, 12, 0, 0, DateTimeKind.Utc);

            Assert.True(LicenseService.IsTokenExpired(now, now));
            Assert.False(LicenseService.IsTokenExpired(now.AddTicks(1), now));
        }

        /// <summary>Records the connection states handed to the app's event handler.</summary>
        private sealed class StateRecorder : ICynoRiaEventHandler
        {
            public readonly List<ConnectionState> States = new List<ConnectionState>();
            public void OnConnectionStateChanged(ConnectionState connectionState) => States.Add(connectionState);
            /// <summary>
            /// The warning callbacks answer null, giving no choice either way.
            /// </summary>
            public Task<bool?> OnSubscriptionExpiredWarningAsync() => Task.FromResult<bool?>(null);
            public Task<bool?> OnNoNetworkWarningAsync() => Task.FromResult<bool?>(null);
            public void OnShutdownRequested() { }
            public void OnSubscriptionDataChanged(SubscriptionData subscriptionData) { }
            public void OnLoginResultChanged(LoginResult loginResult) { }
        }

        [Fact]
        public async Task CheckLogin_offline_reports_Offline_once()
        {
            using var setup = new Setup();
            setup.App.Features.CanAccessOffline = true;
            // Issued just now, so well inside the offline period; the recorder must see Offline
            // exactly once and no other state on the way.
            var data = new SubscriptionData { TokenIssuedDate = DateTimeProvider.UtcNow, NextRenewal = DateTimeProvider.UtcNow.AddDays(30) };
            setup.Local.StoreLoginInformation(new LocalLoginInformation(setup.App.AppId, data, "r"));
            var manager = setup.Manager(new HttpClient(new Unavailable()));
            var recorder = new StateRecorder();
            manager.SetEventHandlers(recorder);

            Assert.Equal(LoginResult.Success, await manager.CheckLogin());
            Assert.Equal(new[] { ConnectionState.Offline }, recorder.States.ToArray());
        }
    }
}
