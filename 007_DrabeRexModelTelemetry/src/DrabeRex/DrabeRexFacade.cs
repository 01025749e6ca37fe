/*
 * Exposes a static entry point that builds the telemetry pipeline once and then routes usage
 * events either straight to the remote service or into the local store. Compose connects a
 * TelemetryManager to local telemetry, remote telemetry and local registration services, all
 * rooted in the company's local app-data folder. It also starts a timer that periodically uploads
 * the stored batch. Every public method first calls CheckComposed and returns early when the app
 * runs in debug mode. It then builds an event data point from the shared AppInformation and hands
 * it to the manager, turning exceptions into log entries and a LocalException status.
 */
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using DrabeRex.Model.Helpers;
using DrabeRex.Model.Telemetry;
using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Interfaces;
using DrabeRex.Model.Telemetry.Local;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote;
using DrabeRex.Model.Telemetry.Remote.Enums;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace DrabeRex
{
    /// <summary>
    /// All state is static, so one composed pipeline serves the whole process, and a second Compose
    /// call returns without changing anything.
    /// </summary>
    public static class DrabeRexFacade
    {
        // --- Static --- //
        private static readonly object _lockObject = new object();
        private static readonly string _accessToken = "YOUR_ACCESS_TOKEN";
        private static readonly string _remoteTelemetryHost = RemoteHostSetting.Resolve("https://telemetry.example/v1");

        /// <summary>
        /// When true, CheckComposed throws instead of only logging; this is separate from
        /// AppInformation.DebugMode, which switches sending off.
        /// </summary>
        private static readonly bool _debugMode = false;

        // --- Dynamic --- // 
        private static bool _isComposed;
        private static ICytaLin _logger;
        private static AppInformation _appInformation;

        /// <summary>
        /// Created once in Compose; every send, add, reset and count call goes through this single
        /// instance.
        /// </summary>
        private static ITelemetryManager _telemetryManager;

        // --- Task handling --- //
        private static CancellationToken _cancellationToken;
        /// <summary>
        /// Its token is handed to the manager's async sends; the source is created near the end of
        /// Compose.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;


        #region Internal

        private static object Obj
        {
            get { var frame = new StackFrame(1); return _lockObject; }
        }

        /// <summary>
        /// Set only as the last step of a Compose that did not throw, so a failed Compose leaves it
        /// false and a later Compose call can try again.
        /// </summary>
        public static bool IsComposed => _isComposed;

        #endregion

        #region Compose

        /// <summary>
        /// Passes null as the local telemetry file name, leaving the choice of file to
        /// LocalTelemetryEndpoint.
        /// </summary>
        public static void Compose(AppInformation appInformation, CultureInfo cultureInfo, int flowIdThreshold,
            ICytaLin logger)
        {
            Compose(appInformation, cultureInfo, flowIdThreshold, null, logger);
        }

        public static void Compose(AppInformation appInformation, CultureInfo cultureInfo, int flowIdThreshold,
            string localTelemetryFileName,
            ICytaLin logger)
        {
            // Exceptions, including those from the guard checks, are caught below and logged
            // through the logger argument rather than _logger, which may not be assigned yet;
            // Compose therefore never throws, and _isComposed stays false.
            try
            {
                lock (Obj)
                {
                    // Repeated calls are ignored even when they pass different arguments.
                    if (_isComposed) return;

                    Guard.ThrowIfNull(appInformation, nameof(appInformation));
                    Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));
                    // A threshold of zero is allowed; only negative values are rejected.
                    Guard.ThrowIfLessThanZero(flowIdThreshold, nameof(flowIdThreshold));

                    _logger = logger;
                    _appInformation = appInformation;

                    // Local telemetry and registration data both live under this per-company
                    // folder, so apps with the same CompanyName share the same base path.
                    string appDataPath = ApplicationPathHelper.GetCompanyLocalAppDataPath(appInformation.CompanyName);

                    var localTelemetryEndpoint = new LocalTelemetryEndpoint(appDataPath, localTelemetryFileName);
                    var localTelemetryService = new LocalTelemetryService(localTelemetryEndpoint, _logger);

                    var remoteTelemetryEndpoint = new RemoteTelemetryEndpoint(appInformation, _remoteTelemetryHost,
                        _accessToken, -1);
                    var remoteTelemetryService = new RemoteTelemetryService(remoteTelemetryEndpoint, _logger);

                    var localRegistrationEndpoint =
                        new LocalRegistrationEndpoint(appDataPath);
                    var dateTimeProvider = new RegistrationTimeProvider();
                    var localRegistrationService =
                        new LocalRegistrationService(localRegistrationEndpoint, dateTimeProvider);

                    // The manager's constructor reads or creates the anonymous user id right here,
                    // so registration storage is touched during Compose.
                    _telemetryManager = new TelemetryManager(remoteTelemetryService, localTelemetryService,
                        localRegistrationService, flowIdThreshold, _logger,
                        _appInformation.DebugMode);

                    // 900000 ms is 15 minutes between upload attempts; each tick still stops early
                    // unless the stored next-upload time has passed, so a batch actually goes out
                    // far less often.
                    var timer = new System.Timers.Timer { Interval = 900000 };

                    timer.Elapsed += TimerOnElapsed;

                    // In debug mode the timer is created but never started, so no timed batch
                    // upload happens.
                    if (!_appInformation.DebugMode)
                    {
                        timer.Start();
                    }

                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;

                    _isComposed = true;
                }
            }
            catch (Exception exc)
            {
                logger?.Error(exc);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each tick and uploads only when UploadMutex.Register
        /// reports the lock was taken. It sends the stored batch without force and logs the outcome
        /// at a level that matches the status.
        /// </summary>
        private static void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            var lockTaken = UploadMutex.Register();

            if (lockTaken)
            {
                // Counted before sending because a successful upload clears the local container,
                // so the Ok log line still reports how many entries went out.
                var counter = GetTelemetryEntryCount();

                TelemetrySendStatus telemetrySendStatus = SendLocalTelemetry();

                // Server-side or data errors are logged as errors, throttling and flow-id blocks
                // as warnings, an empty store as debug, and an upload that is not yet due as info.
                switch (telemetrySendStatus)
                {
                    case TelemetrySendStatus.InvalidInformation:
                    case TelemetrySendStatus.InvalidAccess:
                    case TelemetrySendStatus.LocalException:
                    case TelemetrySendStatus.InternalServerError:
                    case TelemetrySendStatus.GeneralServerError:
                    case TelemetrySendStatus.UnknownDataPointClass:
                        _logger?.Error($"#1 - ({telemetrySendStatus.ToString()})");
                        break;
                    case TelemetrySendStatus.TooManyRequests:
                    case TelemetrySendStatus.ServerMaintenance:
                    case TelemetrySendStatus.BlockedByFlowId:
                        _logger?.Warn($"#2 - ({telemetrySendStatus.ToString()})");
                        break;
                    case TelemetrySendStatus.NoData:
                        _logger?.Debug($"#3 - ({telemetrySendStatus.ToString()})");
                        break;
                    case TelemetrySendStatus.Ok:
                        _logger?.Debug($"#4 - ({counter.ToString()})");
                        break;
                    case TelemetrySendStatus.BlockedByNextUploadDateTime:
                        _logger?.Info($"#5 - ({telemetrySendStatus.ToString()})");
                        break;
                }

                UploadMutex.Unregister();
            }
            else
            {
                _logger?.Info($"#5 - Transfer of telemetry data not allowed.");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sends one event immediately, combining the arguments with AppId, version, promo tag and
        /// purpose from AppInformation. Returns Ok without sending in debug mode, and
        /// LocalException if building or sending throws; nothing is stored locally when it fails.
        /// </summary>
        public static async Task<TelemetrySendStatus> SendEventTelemetryAsync(string eventCategory, string eventAction,
            string eventLabel = null,
            double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
        {
            CheckComposed();

            // A debug-mode skip and a real delivery both report Ok, so callers cannot tell them
            // apart.
            if (_appInformation?.DebugMode == true) return TelemetrySendStatus.Ok;

            try
            {
                DateTime? date = TelemetryHelper.GetDateTime(eventDate);

                var point = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction,
                    _appInformation.AppId, eventLabel,
                    eventValue, date, _appInformation.VersionString, _appInformation.PromoTag,
                    _appInformation.Purpose.ToString(), null, eventNonInteraction);

                TelemetrySendStatus status = await _telemetryManager.SendTelemetryDataPointAsync(point, _cancellationToken);

                return status;
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        /// <summary>
        /// Shortcut for no label, value 0 and no explicit date; the debug check is repeated before
        /// delegating.
        /// </summary>
        public static async Task<TelemetrySendStatus> SendEventTelemetryAsync(string eventCategory,
            string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return TelemetrySendStatus.Ok;

            return await SendEventTelemetryAsync(eventCategory, eventAction, null, 0, null, eventNonInteraction);
        }


        /// <summary>
        /// Same data point and status mapping as SendEventTelemetryAsync, but it blocks on the
        /// remote call.
        /// </summary>
        public static TelemetrySendStatus SendEventTelemetry(string eventCategory, string eventAction,
            string eventLabel = null,
            double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return TelemetrySendStatus.Ok;

            try
            {
                DateTime? date = TelemetryHelper.GetDateTime(eventDate);

                var point = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction,
                    _appInformation.AppId, eventLabel,
                    eventValue, date, _appInformation.VersionString, _appInformation.PromoTag,
                    _appInformation.Purpose.ToString(), null, eventNonInteraction);

                // Flow-id and retry-after blocks come back as statuses here, not as exceptions.
                var status = _telemetryManager.SendTelemetryDataPoint(point);

                return status;
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        public static TelemetrySendStatus SendEventTelemetry(string eventCategory, string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return TelemetrySendStatus.Ok;

            return SendEventTelemetry(eventCategory, eventAction, null, 0, null, eventNonInteraction);
        }

        /// <summary>
        /// Queues the event in the local container for the next batch upload instead of sending it;
        /// errors are logged and swallowed, so callers get no result.
        /// </summary>
        public static void AddLocalEventTelemetry(string eventCategory, string eventAction, string eventLabel = null,
            double eventValue = 0, DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return;

            try
            {
                DateTime? date = TelemetryHelper.GetDateTime(eventDate);

                var point = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction,
                    _appInformation.AppId, eventLabel,
                    eventValue, date, _appInformation.VersionString, _appInformation.PromoTag,
                    _appInformation.Purpose.ToString(), null, eventNonInteraction);

                _telemetryManager.AddLocalTelemetryDataPoint(point);
            }
            catch (Exception e)
            {
                _logger?.Error("#1", e);
            }
        }

        public static void AddLocalEventTelemetry(string eventCategory, string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return;

            AddLocalEventTelemetry(eventCategory, eventAction, null, 0, null, eventNonInteraction);
        }


        /// <summary>
        /// Batch upload with no force option, so it always respects the next-upload time.
        /// </summary>
        private static async Task<TelemetrySendStatus> SendLocalTelemetryAsync()
        {
            CheckComposed();

            if (_appInformation.DebugMode) return TelemetrySendStatus.Ok;

            try
            {
                return await _telemetryManager.SendLocalTelemetryAsync(_cancellationToken);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        /// <summary>
        /// force only bypasses the next-upload time: an empty store still returns NoData and a
        /// flow-id block still returns BlockedByFlowId.
        /// </summary>
        public static TelemetrySendStatus SendLocalTelemetry(bool force = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return TelemetrySendStatus.Ok;

            try
            {
                return _telemetryManager.SendLocalTelemetry(force);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        /// <summary>
        /// Tries an immediate send and stores the event locally on any non-Ok status, including
        /// throttling and flow-id blocks, so the event waits for the timer's batch instead of being
        /// lost.
        /// </summary>
        public static async Task SendOrAddEventTelemetryAsync(string eventCategory, string eventAction,
            string eventLabel = null,
            double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return;

            try
            {
                TelemetrySendStatus status = await SendEventTelemetryAsync(eventCategory, eventAction, eventLabel,
                    eventValue, eventDate, eventNonInteraction);

                // Example: while the manager's retry-after check holds, the send returns
                // TooManyRequests without contacting the server, and the event is queued locally
                // instead.
                if (status != TelemetrySendStatus.Ok)
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate,
                        eventNonInteraction);
            }
            catch (Exception exc)
            {
                _logger?.Error("#1", exc);

                // Second attempt to keep the event after an unexpected exception;
                // AddLocalEventTelemetry catches its own errors, so the inner catch is a last
                // guard.
                try
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate,
                        eventNonInteraction);
                }
                catch (Exception exc2)
                {
                    _logger?.Error("#2", exc2);
                }
            }
        }


        /// <summary>
        /// Blocking version of SendOrAddEventTelemetryAsync with the same fallback rule.
        /// </summary>
        public static void SendOrAddEventTelemetry(string eventCategory, string eventAction, string eventLabel = null,
            double eventValue = 0, DateTime? eventDate = null, bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return;

            try
            {
                TelemetrySendStatus status = SendEventTelemetry(eventCategory, eventAction, eventLabel,
                    eventValue, eventDate, eventNonInteraction);

                if (status != TelemetrySendStatus.Ok)
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate,
                        eventNonInteraction);
            }
            catch (Exception exc)
            {
                _logger?.Error("#1", exc);

                try
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate,
                        eventNonInteraction);
                }
                catch (Exception exc2)
                {
                    _logger?.Error("#2", exc2);
                }
            }
        }

        /// <summary>
        /// Empties the local container and then, if the stored anonymous id is gone, restores it
        /// from registration or creates a new one.
        /// </summary>
        public static void ResetLocalTelemetry()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return;

            try
            {
                _telemetryManager.ResetLocalTelemetry();
            }
            catch (Exception exc)
            {
                _logger?.Error("#1", exc);
            }
        }

        /// <summary>
        /// Returns -1 in debug mode or on error, which keeps it distinct from an empty store, which
        /// gives 0.
        /// </summary>
        public static int GetTelemetryEntryCount()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true) return -1;

            try
            {
                return _telemetryManager.GetTelemetryEntryCount();
            }
            catch (Exception exc)
            {
                _logger?.Error("#1", exc);
                return -1;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Only reports a missing Compose: with _debugMode off it logs and returns rather than
        /// stopping the calling method.
        /// </summary>
        private static void CheckComposed([CallerMemberName] string caller = null)
        {
            if (!_isComposed)
            {
                // caller is filled in automatically via CallerMemberName; it is blank only when a
                // caller passes a blank value explicitly.
                if (string.IsNullOrWhiteSpace(caller))
                {
                    _logger?.Error("Telemetry compose check failed at an unknown method.");
                }
                else
                {
                    if (_debugMode) throw new InvalidOperationException($"Call Compose() before {caller}");

                    _logger?.Error($"Telemetry error: Call Compose() before {caller}");
                }
            }
        }

        #endregion
    }
}
