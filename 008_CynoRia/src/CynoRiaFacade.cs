/*
 * Gives the application one static entry point to the login system. Compose builds the object
 * graph once under a lock: an internet helper, a local login store in a folder derived from the
 * company name, and a CynoRiaManager whose factories create the token and license services. The
 * other public methods first check that Compose has run, then forward to that single manager. The
 * login and check-login calls turn unexpected exceptions into LoginResult.UnknownError. The
 * manager's connection-state changes are relayed through the static ConnectionStateChanged event,
 * and Decompose resets the static state so Compose can run again.
 */
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using CynoRia.Enums;
using CynoRia.Interfaces;
using CynoRia.Model;
using CynoRia.Services;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace CynoRia
{
    public static class CynoRiaFacade
    {
        /// <summary>
        /// Lock shared by Compose and Decompose through Obj, so composing and resetting never
        /// interleave.
        /// </summary>
        private static readonly object _lockObject = new ();
        /// <summary>
        /// Set only at the end of a completed Compose; CheckComposed and IsComposed read it to
        /// reject calls made too early.
        /// </summary>
        private static bool _isComposed = false;
        private static ICytaLin _log;
        private static ICynoRiaManager _loginManager;

        public delegate void ConnectionStateChangedDelegate(ConnectionState connectionState);
        public static event ConnectionStateChangedDelegate ConnectionStateChanged;

        private static object Obj
        {
            get
            {
                new StackFrame(1);

                return _lockObject;
            }
        }

        public static bool IsComposed => _isComposed;

        /// <summary>
        /// Access the login manager instance.
        /// Use ways via facade.
        /// <note>
        /// Only use it for testing or if you really know what you're doing.
        /// Otherwise use the facade!
        /// </note>
        /// </summary>
        public static ICynoRiaManager LoginManager =>
            _loginManager
            ?? throw new InvalidOperationException("Call Compose() before accessing LoginManager");

        /// <summary>
        /// Called before using the Facade.
        /// </summary>
        /// <param name="log">(Optional) The <see cref="ICytaLin"/> instance to use</param>
        /// <param name="configuration">(Optional) The <see cref="CynoRiaConfiguration"/> instance to use</param>
        /// <param name="appInformation"> The <see cref="AppInformation"/> instance to use</param>
        /// <param name="onlineCheckConfiguration">(Optional) The <see cref="OnlineCheckConfiguration"/> instance to use</param>
        /// <exception cref="ArgumentException">If appInformation is null</exception>
        public static void Compose(ICytaLin log, CynoRiaConfiguration configuration, AppInformation appInformation, OnlineCheckConfiguration onlineCheckConfiguration = null, HttpClient httpClient = null)
        {
            lock (Obj)
            {
                // A second Compose does nothing: its arguments are ignored and the first
                // composition stays until Decompose.
                if (_isComposed)
                {
                    return;
                }

                // Checked before any static field is written, so a null appInformation leaves the
                // facade uncomposed.
                Guard.ThrowIfNull(appInformation, nameof(appInformation));

                _log = log;
                InternetHelperAdapter internetHelper = new InternetHelperAdapter(_log, onlineCheckConfiguration, httpClient);
                string localAppDataPath = ApplicationPathHelper.GetCompanyLocalAppDataPath(appInformation.CompanyName);
                var localLoginEndpoint = new LocalLoginEndpoint(_log, localAppDataPath);
                var localLoginService = new LocalLoginService(_log, localLoginEndpoint);

                // The factories run inside the manager's constructor and receive the half-built
                // manager; the license factory also gets the token service the manager has just
                // created.
                var loginManager = new CynoRiaManager(
                    _log,
                    localLoginService,
                    internetHelper,
                    configuration,
                    authTokenServiceFactory: lm => new AuthTokenService(lm, _log, localLoginService, configuration),
                    licenseServiceFactory: (lm, ats) =>
                        new LicenseService(lm, configuration.LicenseHttpClient, ats,
                            internetHelper, configuration, _log), appInformation);
                // The lambda reads ConnectionStateChanged at the moment of each change, so
                // handlers attached after Compose are still notified.
                loginManager.ConnectionStateChanged += state => ConnectionStateChanged?.Invoke(state);
                _loginManager = loginManager;

                // Set last, so the flag only becomes true once _loginManager has been assigned.
                _isComposed = true;
            }
        }

        public static async Task<LoginResult> CheckLogin()
        {
            CheckComposed();

            try
            {
                return await _loginManager.CheckLogin();
            }
            catch (Exception e)
            {
                // Exceptions from the manager call are logged and reported as UnknownError, so
                // they are not thrown to the caller; only CheckComposed can still throw.
                _log?.Error("Error while verifying connectivity and access", e);
                return LoginResult.UnknownError;
            }
        }

        public static async Task<LoginResult> StartLoginAsync(string username, string password)
        {
            CheckComposed();

            try
            {
                return await _loginManager.LoginAsync(username, password);
            }
            catch (Exception e)
            {
                // Logged with the username and mapped to UnknownError instead of being thrown.
                _log?.Error($"Error when logging in with the username '{username}'", e);
                return LoginResult.UnknownError;
            }
        }

        public static async Task StartLogoutAsync()
        {
            CheckComposed();

            // Unlike the login calls, logout exceptions are not caught here; the manager logs and
            // rethrows them.
            await _loginManager.LogoutAsync();
        }

        public static void OpenForgotPasswordWebsite()
        {
            CheckComposed();

            _loginManager.OpenForgotPasswordWebsite();
        }

        public static SubscriptionData GetSubscriptionData()
        {
            CheckComposed();

            return _loginManager.GetSubscriptionData();
        }

        public static SubscriptionData GetLocalSubscriptionData()
        {
            CheckComposed();

            return _loginManager.GetLocalSubscriptionData();
        }

        public static ConnectionState GetConnectionState()
        {
            CheckComposed();

            return _loginManager.CurrentConnectionState;
        }

        public static bool ShowSubscriptionDialog()
        {
            CheckComposed();
            GetSubscriptionData();
            return false;
        }

        public static void SaveLoginData(string refreshToken = null)
        {
            CheckComposed();
            // Uses the license service's in-memory subscription data, or the stored copy when
            // there is none; when both are missing nothing is saved.
            SubscriptionData data = GetSubscriptionData();

            if (data != null)
            {
                // A null refreshToken keeps the refresh token that is already stored.
                _loginManager.SaveSubscriptionData(data, refreshToken);
            }
        }

        /// <summary>
        /// CallerMemberName supplies the public method's name, so calling GetConnectionState before
        /// Compose throws "Call Compose() before calling GetConnectionState()".
        /// </summary>
        private static void CheckComposed([CallerMemberName] string callerName = null)
        {
            if (!_isComposed)
            {
                throw new InvalidOperationException($"Call Compose() before calling {callerName}()");
            }
        }

        /// <summary>
        /// Only necessary for internal testing purposes. Do not call from your code.
        /// </summary>
        internal static void Decompose()
        {
            // Takes the same lock as Compose so a reset cannot land in the middle of composition;
            // after it, Compose builds a fresh manager.
            lock (Obj)
            {
                _log = null;
                _loginManager = null;
                _isComposed = false;
            }
        }
    }
}
