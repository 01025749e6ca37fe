/*
 * Base WPF application that carries a desktop app from process start to exit; a subclass supplies
 * the app description, the main window and its own initialization. The Startup handler builds
 * AppInformation, claims the single-instance slot, creates the logger, bug reporter, settings,
 * language, telemetry, pricing service and notification manager, then reads the command-line
 * switches. Install, uninstall, bug-reporter and test switches end the normal path there.
 * Otherwise the registration check runs, followed by analytics and an optional Lanvenex check,
 * then the splash, main window, license screens and an update check. State is shared through
 * static properties such as AppInformation, Settings, Log and Language. Exit and session-ending
 * handlers record telemetry, save settings and shut the log down.
 */
using AlbeLix;
using AlbeLix.Extensions;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using MinoDor.Helpers;
using MinoDor.Model;
using MinoDor.Model.LanvenexRegistration;
using MinoDor.Model.Enums;
using MinoDor.Model.FreeScreen;
using MinoDor.Model.LicenseScreen;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.SubscriptionScreen;
using MinoDor.Model.TipScreen;
using MinoDor.Model.TrialScreen;
using MinoDor.View.Controls.LanveNexRegistration;
using MinoDor.View.Controls.FreeScreen;
using MinoDor.View.Controls.LicenseNotification;
using MinoDor.View.Controls.LicenseScreen;
using MinoDor.View.Controls.RestrictedScreen;
using MinoDor.View.Controls.SubscriptionScreen;
using MinoDor.View.Controls.TipScreen;
using MinoDor.View.Controls.TrialScreen;
using MinoDor.ViewModel.Commands;
using MinoDor.ViewModel.ViewModels;
using SollaVan;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbGui.Controls.Dialogs.AbMessageBox.Enums;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.Model;
using CytaLin;
using CytaLin.Commons.Enumerations;
using CytaLin.Commons.Interfaces;
using CytaLin.Models;
using CynoRia;
using CynoRia.Model;
using AbNotification;
using AbNotification.Interface;
using PrinoTia;
using PrinoTia.Model.Enums;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.View.Windows;
using DrabeRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using AbBugReporterDefault = AbBugReporter.AbBugReporter;
using AbControlledAccess.Services;
using AbControlledAccess.Services.Interfaces;
using AbUpdate.Model.Enums;

namespace MinoDor
{
    /// <summary>
    /// Only CreateAppInformation, CreateMainWindow and AppInitialization must be implemented;
    /// almost every other step is a protected virtual hook. The static properties are filled one by
    /// one during startup, so code that runs before a given step sees null for that property, which
    /// is why many calls use Log?.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        /// <summary>
        /// Null until ShowSplashScreen creates a splash; HideSplashScreen uses a null-conditional
        /// close, so calling it when no splash was created does nothing.
        /// </summary>
        private SplashScreen _splashScreen;

        /// <summary>
        /// Once true, ShowSubscriptionScreen will not show the expiring, renewed or expired window
        /// again in this process. MainWindow_StateChanged also reads it to decide whether a
        /// deferred screen is still owed.
        /// </summary>
        private bool _subscriptionScreenShown;
        /// <summary>
        /// Filled by PrepareSubscriptionScreenParameter only when login is enabled, ApplicationType
        /// is not None and subscription data exists. Otherwise it stays null, and callers treat
        /// null as "not expired" through ?. and ?? false.
        /// </summary>
        private SubscriptionScreenParameter _subscriptionScreenParameter;

        #region Commandline Parameters

        /// <summary>
        /// Each switch is matched by exact, case-sensitive equality against
        /// Environment.GetCommandLineArgs(), so "-Install" or "-install=1" does not count. Position
        /// in the argument list does not matter.
        /// </summary>
        public static readonly string InstallParameter = "-install";
        public static readonly string SilentParameter = "-silent";
        public static readonly string MinimizedParameter = "-minimized";
        public static readonly string AutorunParameter = "-autorun";
        public static readonly string UninstallParameter = "-uninstall";
        public static readonly string ShowRegistrationParameter = "-showRegistration";
        
        #region TestMode
        
        /// <summary>
        /// With -test, OnTestMode overwrites AppInformation.Version, which CleanUp later writes
        /// into Settings.Version.
        /// </summary>
        public static readonly string TestParameter = "-test";
        
        /// <summary>
        /// Any of these three diverts startup to OnTestLicenseMode, and no main window is created.
        /// -testLicenseExpires forces 6 days left and -testLicenseExpired forces 0.
        /// </summary>
        public static readonly string TestLicenseExpiresParameter = "-testLicenseExpires";
        public static readonly string TestLicenseExpiredParameter = "-testLicenseExpired";
        public static readonly string TestLicenseOverFirstTimeParameter = "-testLicenseOverFirstTime";
        
        /// <summary>
        /// Any of these three diverts startup to OnTestSubscriptionMode. If several are given,
        /// expired wins over expires, and expires wins over renewed.
        /// </summary>
        public static readonly string TestSubscriptionExpiresParameter = "-testSubscriptionExpires";
        public static readonly string TestSubscriptionExpiredParameter = "-testSubscriptionExpired";
        public static readonly string TestSubscriptionRenewedParameter = "-testSubscriptionRenewed";
        
        /// <summary>
        /// Unlike the license and subscription tests, the trial switches do not stop startup. They
        /// turn on Features.Expires and override ItemsLeft in GetTrialScreenParameter, and the
        /// trial screen then appears after the main window renders.
        /// </summary>
        public static readonly string TestTrial15Parameter = "-testTrial15";
        public static readonly string TestTrialOverParameter = "-testTrialOver";
        public static readonly string TestTrialOverFirstTimeParameter = "-testTrialOverFirstTime";
        
        #endregion TestMode

        /// <summary>
        /// -bugreporter routes a deliberately thrown exception through HandleException and stops
        /// normal startup without calling Shutdown.
        /// </summary>
        public static readonly string BugReporterParameter = "-bugreporter";
        public static readonly string TestRegistrationParameter = "-testRegistration";
        public static readonly string TestLoginParameter = "-testLogin";
        public static readonly string TestLoginOnlyParameter = "-testLoginOnly";
        public static readonly string InfoParameter = "-info";
        
        /// <summary>
        /// Read separately and earlier than the other switches, in
        /// EvaluateDebugCommandLineParameter, because the logger level and the bug reporter choice
        /// depend on AppInformation.DebugMode.
        /// </summary>
        public static readonly string DebugParameter = "-debug";

        #endregion Commandline Parameters

        #region Flags

        /// <summary>
        /// All of these are false until EvaluateCommandLineParameters runs. Steps before it, such
        /// as the logger, settings, language and telemetry, therefore cannot react to them.
        /// </summary>
        public static bool InstallMode { get; protected set; }
        public static bool UninstallMode { get; protected set; }
        public static bool SilentMode { get; protected set; }
        public static bool MinimizedMode { get; protected set; }
        public static bool AutorunMode { get; protected set; }
        
        #region TestMode
        
        /// <summary>
        /// The test flags only change values inside this class, such as the version, days left,
        /// trial items and company name; real registration and subscription services are still
        /// called.
        /// </summary>
        public static bool TestMode { get; protected set; }
        
        public static bool TestLicenseExpiresMode { get; protected set; }
        public static bool TestLicenseExpiredMode { get; protected set; }
        public static bool TestLicenseOverFirstTimeMode { get; protected set; }
        
        public static bool TestSubscriptionExpiresMode { get; protected set; }
        public static bool TestSubscriptionExpiredMode { get; protected set; }
        public static bool TestSubscriptionRenewedMode { get; protected set; }
        
        public static bool TestTrial15Mode { get; protected set; }
        public static bool TestTrialOverMode { get; protected set; }
        public static bool TestTrialOverFirstTimeMode { get; protected set; }
        
        #endregion TestMode

        public static bool BugReporterMode { get; protected set; }
        public static bool TestRegistrationMode { get; protected set; }
        public static bool TestLoginMode { get; protected set; }
        public static bool TestLoginOnlyMode { get; protected set; }
        public static bool InfoMode { get; protected set; }

        public static bool ShowRegistrationMode { get; protected set; }

        /// <summary>
        /// Set when another instance already holds the single-instance registration. OnExit and
        /// MainWindow_Closing check it, so this instance skips telemetry, saving and screens; its
        /// logger and settings were never created.
        /// </summary>
        public static bool IsShuttingDownFromSingleInstance { get; protected set; } = false;

        #endregion Flags
        
        /// <summary>
        /// Assigned in startup order: AppInformation, then Log, Settings, Language and
        /// NotificationManager. ReplaceSettingsWithImport and ShowMainWindow can replace Settings
        /// and MainWindow later.
        /// </summary>
        public static AppInformation AppInformation { get; protected set; }
        public static Language Language { get; protected set; }
        public static ICytaLin Log { get; protected set; }
        public static NotificationManager NotificationManager { get; protected set; }
        public static ISettings Settings { get; protected set; }
        /// <summary>
        /// Assigned only by PrepareSettingsExport when IsSettingsExportImportEnabled is true and
        /// building succeeds; otherwise it remains null.
        /// </summary>
        public static SettingsExportImportConfiguration SettingsExportImportConfiguration { get; protected set; }

        /// <summary>
        /// Set by SystemEvents_SessionEnding, which already tracks the stop and cleans up. OnExit
        /// checks it so that this work is not repeated when the application exits during logoff.
        /// </summary>
        protected bool _sessionEnded = false;

     #region Constructors

        /// <summary>
        /// Handlers are wired here rather than in Startup so that exit and session-ending are
        /// covered however startup ends. SessionEnding is a static SystemEvents event and keeps
        /// this instance referenced for the life of the process.
        /// </summary>
        protected AbstractApplication()
        {
            Startup += AbstractApplication_Startup;
            Exit += OnExit;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
        }
        #endregion Constructors

        #region Events
        
        /// <summary>
        /// Set to true by TryCloseMainWindowAsync only after RequestCloseApprovalAsync returned
        /// true.
        /// </summary>
        protected bool _closeApproved = false;
        /// <summary>
        /// Set in MainWindow_Closing and cleared again by ShowMainWindow. TryCloseMainWindowAsync
        /// reads it so it does not call Close on a window that is already closing.
        /// </summary>
        protected bool _isMainWindowClosing = false; // kurzzeitig true, während wir selbst schließen
        
        #region Startup

        /// <summary>
        /// An async void event handler: once the first await is reached, startup continues
        /// asynchronously and any exception goes to the dispatcher. The first try block covers
        /// AppInformation, the single-instance check and the logger; a failure in any of them ends
        /// the process through FailFast, without Exit handlers.
        /// </summary>
        protected virtual async void AbstractApplication_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                AppInformation = CreateAppInformation();
                // Must follow CreateAppInformation, because OnDebugMode writes
                // AppInformation.DebugMode, and must precede InitializeLogger, which reads it to
                // choose between Debug and Info level.
                EvaluateDebugCommandLineParameter();

                // A second instance sets the flag before calling Shutdown so that OnExit skips
                // tracking and CleanUp, which would otherwise touch Settings and Log that this
                // instance never created.
                if (!InitializeSingleInstance())
                {
                    IsShuttingDownFromSingleInstance = true;
                    Shutdown();
                    return;
                }

                InitializeLogger(AppInformation);
            }
            catch (Exception ex)
            {
                Environment.FailFast("Error initializing logger", ex);
                return;
            }
            
            try
            {
                // A failure here is only logged. Startup continues, but without the custom
                // unhandled-exception handler.
                InitializeBugReporter();
            }
            catch (Exception ex)
            {
                Log?.Error("Error while initializing BugReporter", ex);
            }

            // Runs before settings, telemetry, pricing or registration make any network call, so
            // the protocol change is already in effect for them.
            HandleTlsVersionForWindows7();

            // InitializeSettings never returns null: a missing, unreadable or null-loading file
            // yields a fresh BaseSettings at the same path, so the Settings accesses below need no
            // null check.
            Settings = InitializeSettings(AppInformation);

            // The import must replace Settings before InitializeLanguage reads Settings.Language;
            // otherwise the language would come from the settings that are about to be replaced.
            if (IsSettingsExportImportEnabled && Settings.ReplaceSettingsOnRestart)
            {
                ReplaceSettingsWithImport<BaseSettings>();
            }

            Log?.Info("Settings initialized");

            // This replaces any Language that ReplaceSettingsWithImport created for its error
            // message, now using the settings as they stand after the import.
            InitializeLanguage(Settings.Language, Log);
            // The culture comes from the selected language, so telemetry must be composed after
            // InitializeLanguage; the ?. passes a null culture if no language was selected.
            InitializeTelemetry(AppInformation, Language?.SelectedLanguage, Log);

            // Both are created before the command line is read, because ShowLicenseNotification
            // needs NotificationManager and it can run in the license test path.
            InitializePriceService();
            InitializeNotificationManager();

            // False means a switch took over: install or uninstall, which already called Shutdown,
            // the bug reporter, a license or subscription test, or a login or registration test
            // that shuts down when finished. None of them should continue into normal startup.
            var evaluated = EvaluateCommandLineParameters();
            if (!evaluated)
            {
                return;
            }

            // Placed after command-line evaluation, so install, uninstall and test runs never
            // record a start event. OnTrackStart also sends any telemetry still queued from
            // earlier runs.
            OnTrackStart(AutorunMode);

            // While no main window exists, closing registration and screen dialogs must not end
            // the process. ShowMainWindow later switches to OnMainWindowClose.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            Log?.Info("CommandLine parameters evaluated!");

            // In silent mode no window is shown. With OnExplicitShutdown already set, the process
            // stays alive until something calls Shutdown.
            if (SilentMode)
            {
                Log?.Info("Started in SilentMode.");
                return;
            }

            await StartRegistrationAndApplicationInternal();
        }

        /// <summary>
        /// Runs the checks in order: registration, subscription data, analytics, then the optional
        /// Lanvenex check. The main window is shown only if all gates pass; otherwise the app exits
        /// with code 1. PostOpenWebsiteUrlAction calls this again through
        /// StartRegistrationAndApplication, so it must be safe to run a second time.
        /// </summary>
        protected virtual async Task StartRegistrationAndApplicationInternal()
        {
            // CheckRegistration composes PrinoTiaFacade before starting registration. Everything
            // below that reads ApplicationType, the user email or the user id relies on that
            // composition.
            if (await CheckRegistration(Log, Language, AppInformation))
            {
                Log?.Info("Registration checked");
                Log?.Info($"Starting Application as '{PrinoTiaFacade.ApplicationType}'");

                // Needs ApplicationType and the subscription data that registration produced. It
                // must run before ShowMainWindow, which reads the parameter to decide whether to
                // start minimized.
                PrepareSubscriptionScreenParameter();

                // Any exception from composing or tracking is caught inside, so analytics cannot
                // stop the application from starting.
                CallAnalytics();

                if (CheckLanvenexRegistration(AppInformation))
                {
                    // Order matters here. The splash covers AppInitialization. The export
                    // configuration is ready before the subclass starts. The main window exists
                    // before the license screens, so they get an owner. The splash is closed only
                    // after those screens have been handled.
                    ShowSplashScreen();
                    PrepareSettingsExport();
                    AppInitialization();
                    Log?.Info("App initialized");
                    ShowMainWindow();
                    // Can end the application with exit code 1 when the license has run out.
                    // HideSplashScreen and CheckForUpdate still run after that call.
                    ShowLicenseInformation();
                    HideSplashScreen();

                    // Started last, once the UI is up. It returns at once, and any result is
                    // handled later in a task continuation.
                    CheckForUpdate();
                }
                else
                {
                    // Exit code 1 marks a failed gate. ShutdownMode is still OnExplicitShutdown at
                    // this point, so this explicit call is what ends the process.
                    Shutdown(1);
                }
            }
            else
            {
                Shutdown(1);
            }
        }

        /// <summary>
        /// Public entry used by PostOpenWebsiteUrlAction to run the whole
        /// registration-to-main-window sequence again, which creates a new main window through
        /// CreateMainWindow.
        /// </summary>
        public async Task StartRegistrationAndApplication()
        {
            await StartRegistrationAndApplicationInternal();
        }

        /// <summary>
        /// Applies only when WindowsVersionHelper reports Windows 7. It changes process-wide
        /// ServicePointManager settings, so every later HTTP connection made through that stack is
        /// affected. A failure is logged as a warning and startup continues.
        /// </summary>
        protected virtual void HandleTlsVersionForWindows7()
        {
            if (WindowsVersionHelper.Version == WindowsVersion.Win7)
            {
                try
                {
                    ServicePointManager.Expect100Continue = true;
                    // Assignment replaces the whole protocol set rather than adding to it, so only
                    // TLS 1.2 is offered afterwards.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                catch (Exception ex)
                {
                    Log?.Warn("Error while applying network fix", ex);
                }
            }
        }
        
        /// <summary>
        /// Returns immediately when automatic updates are off in Settings. Otherwise it builds a
        /// manager with the remote endpoint and download directory supplied by AbUpdateFacade, and
        /// does not wait for the result.
        /// </summary>
        protected virtual void CheckForUpdate()
        {
            if (!Settings.IsAutomaticUpdateEnabled)
            {
                return;
            }

            Log?.Info("Checked for update");

            IAbUpdateManager abUpdateManager = new AbUpdateManager(Log, 
                new RemoteUpdateService(Log, new RemoteUpdateEndpoint(AppInformation, Log, AbUpdateFacade.RemoteUpdateHost, AbUpdateFacade.UpdateToken), AbUpdateFacade.GetDownloadDirectory(AppInformation)));
            // Always false here, so the check and the download both run in non-debug mode
            // regardless of AppInformation.DebugMode.
            bool isDebug = false;
            abUpdateManager.CheckForUpdateAsync(AppInformation, Language.SelectedLanguage.CultureInfo, isDebug)
                .ContinueWith(
                    result =>
                    {
                        // A faulted check and a null result are both only logged. Neither shows
                        // anything to the user.
                        if (result.Exception != null)
                        {
                            Log?.Error("");
                        }
                        else if (result.Result == null)
                        {
                            Log?.Error("");
                        }
                        else if (result.Result.IsUpdateAvailable)
                        {
                            // Automatic updates are downloaded first, and the user is told only
                            // when the download reaches UpdateDownloaded. Any other update type
                            // just reports where the manual update can be found.
                            if (result.Result.UpdateType == UpdateType.Automatic)
                            {
                                abUpdateManager.RetrieveUpdateAsync(AppInformation, Language.SelectedLanguage.CultureInfo,
                                    isDebug,
                                    e =>
                                    {
                                        // Of all the reported download states, only
                                        // UpdateDownloaded has an effect. It passes on the
                                        // original check result, not the progress event, so the
                                        // version shown is the one found by the check.
                                        switch (e.UpdateDownloadState)
                                        {
                                            case UpdateDownloadState.NoUpdate:
                                                break;
                                            case UpdateDownloadState.Initialized:
                                                break;
                                            case UpdateDownloadState.Querying:
                                                break;
                                            case UpdateDownloadState.SelectingVersion:
                                                break;
                                            case UpdateDownloadState.SearchingDownloadCandidate:
                                                break;
                                            case UpdateDownloadState.StartingManualUpdate:
                                                break;
                                            case UpdateDownloadState.Downloading:
                                                break;
                                            case UpdateDownloadState.ValidatingChecksum: 
                                                break;
                                            case UpdateDownloadState.Extracting:
                                                break;
                                            case UpdateDownloadState.Completed:
                                                break;
                                            case UpdateDownloadState.Failed:
                                                break;
                                            case UpdateDownloadState.UpdateDownloaded:
                                                UpdateDownloaded(result.Result);
                                                break;
                                        }

                                    });
                            }
                            else
                            {
                                ManualUpdateAvailable(result.Result);
                            }
                        }
                    });
        }

        /// <summary>
        /// The version is formatted with the invariant culture and the custom format 0.00. For a
        /// numeric version, 3.1 becomes "3.10" and 2.456 becomes "2.46", whatever the user's
        /// decimal separator.
        /// </summary>
        protected virtual void UpdateDownloaded(UpdateCheckResult result)
        {
            if (result != null)
            {
                UpdateMessageHelper.ShowUpdateAvailable(AppInformation.Title,
                    FormattableString.Invariant($"{result.UpdateVersion:0.00}"), Log);
            }
        }
        
        /// <summary>
        /// Unlike UpdateDownloaded, there is no null check on result. The update URI is passed as a
        /// string, together with the version formatted as in UpdateDownloaded.
        /// </summary>
        protected virtual void ManualUpdateAvailable(UpdateCheckResult result)
        {
            UpdateMessageHelper.ShowManualUpdateAvailable(AppInformation.Title, result.UpdateUri.ToString(), 
                FormattableString.Invariant($"{result.UpdateVersion:0.00}"), Log);
        }

        /// <summary>
        /// Runs only for apps whose purpose is not Free and only when registration produced a user
        /// email. Compose must come before TrackPromoTag, which is started without being awaited;
        /// its errors are logged by TaskHelper.
        /// </summary>
        protected virtual void CallAnalytics()
        {
            if (AppInformation.Purpose != Purpose.Free && !string.IsNullOrEmpty(PrinoTiaFacade.GetUserEmail()))
            {
                try
                {
                    SollaVanFacade.Compose(AppInformation, PrinoTiaFacade.GetUserEmail(),
                        PrinoTiaFacade.GetUserId(), Language, Log);
                    TaskHelper.RunAsyncMethodAndLogErrors(SollaVanFacade.TrackPromoTag, Log);
                    Log?.Info("Analytics called");
                }
                catch (Exception ex)
                {
                    Log?.Error("Error while calling Analytics", ex);
                }
            }
        }

        /// <summary>
        /// Attached by ShowMainWindow to Loaded, so the saved geometry is applied before the window
        /// is first rendered.
        /// </summary>
        protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RestoreWindowSizeAndPosition(sender as Window);
        }

        /// <summary>
        /// Called from MainWindow_Closing. It returns without saving when the window is minimized
        /// or not visible, so the stored values keep the last usable geometry instead of a
        /// minimized one. The maximized flag is stored separately from the bounds.
        /// </summary>
        protected virtual void StoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null || AppInformation == null)
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized || window.Visibility != Visibility.Visible)
            {
                return;
            }
            
            Settings.IsMainWindowMaximized = window.WindowState == WindowState.Maximized;
            
            Settings.MainWindowLeft = window.Left;
            Settings.MainWindowTop = window.Top;
            Settings.MainWindowHeight = window.Height;
            Settings.MainWindowWidth = window.Width;
        }

        /// <summary>
        /// Does nothing unless all four bounds were stored earlier. The monitor is chosen by the
        /// center of the saved rectangle. For example, left 100, top 50, width 800 and height 600
        /// give the point (500, 350).
        /// </summary>
        protected virtual void RestoreWindowSizeAndPosition(Window window)
        {
            if (window == null || Settings == null)
            {
                return;
            }
            
            if (!Settings.MainWindowLeft.HasValue || !Settings.MainWindowTop.HasValue || !Settings.MainWindowWidth.HasValue || !Settings.MainWindowHeight.HasValue)
            {
                return;
            }
            
            var left = Settings.MainWindowLeft.Value;
            var top = Settings.MainWindowTop.Value;
            var width = Settings.MainWindowWidth.Value;
            var height = Settings.MainWindowHeight.Value;

            var centerX = left + width / 2;
            var centerY = top + height / 2;
            
            // If no monitor contains that center point, for example because the saved screen is no
            // longer attached, the window is centered on the primary monitor. If there is no
            // primary monitor either, the window keeps its own size and position.
            var monitors = MonitorHelper.GetAllMonitors();
            var monitor = MonitorHelper.GetMonitorFromPoint(monitors, centerX, centerY);

            if (monitor == null)
            {
                var primaryMonitor = monitors.Find(p => p.IsPrimary);
                if (primaryMonitor != null)
                {
                    var centeredPosition = MonitorHelper.GetCenteredAppRectInMonitor(primaryMonitor, width, height);
                    if (centeredPosition.HasValue)
                    {
                        window.Left = centeredPosition.Value.Left;
                        window.Top = centeredPosition.Value.Top;
                        window.Width = centeredPosition.Value.Width;
                        window.Height = centeredPosition.Value.Height;
                    }
                }
            }
            else
            {
                // Saved bounds are used as they are only when they lie completely inside the
                // chosen monitor. A window hanging over an edge is re-centered on that monitor,
                // with the size GetCenteredAppRectInMonitor returns.
                var isInMonitor = MonitorHelper.IsRectangleCompletelyInMonitor(monitor, new Rect(left, top, width, height));
                if (isInMonitor)
                {
                    window.Left = left;
                    window.Top = top;
                    window.Width = width;
                    window.Height = height;
                }
                else
                {
                    var centeredPosition = MonitorHelper.GetCenteredAppRectInMonitor(monitor, width, height);
                    if (centeredPosition.HasValue)
                    {
                        window.Left = centeredPosition.Value.Left;
                        window.Top = centeredPosition.Value.Top;
                        window.Width = centeredPosition.Value.Width;
                        window.Height = centeredPosition.Value.Height;
                    }
                }
            }

            // Maximizing comes after the bounds are set, so the window maximizes on the monitor
            // where it was just placed and later restores to those bounds.
            if (Settings.IsMainWindowMaximized)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Runs on ContentRendered, once the main window is visible. The trial screen comes first.
        /// In minimized mode the subscription screen is shown now only for an expired subscription;
        /// otherwise it waits until the user restores the window, as handled in
        /// MainWindow_StateChanged.
        /// </summary>
        protected virtual void MainWindow_Rendered(object sender, EventArgs e)
        {
            ShowTrialScreen();

            if (!MinimizedMode)
            {
                ShowSubscriptionScreen();
            }
            else if (_subscriptionScreenParameter?.Expired ?? false)
            {
                ShowSubscriptionScreen();
            }
        }

        protected virtual void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Only a change to Normal triggers this, not a change to Maximized. It applies only in
            // minimized mode while the subscription screen or the activated screen is still
            // outstanding.
            if (MinimizedMode && (!_subscriptionScreenShown || !Settings.SubscriptionActivatedScreenShown) && sender is Window { WindowState: WindowState.Normal })
            {
                Task.Run(async () =>
                {
                    // Wait a short amount of time to prevent resetting the WindowState when the Window is shown in the TaskBar only shortly
                    await Task.Delay(200);

                    // The delay runs on a pool thread, so the screen has to be shown back on the
                    // UI dispatcher.
                    DispatcherHelper.InvokeIfRequired(Dispatcher, () => ShowSubscriptionScreen());
                });
            }
        }

        /// <summary>
        /// Logoff or system shutdown is never blocked. The stop event is recorded with
        /// systemShutdown true, which stores it locally instead of sending it. CleanUp runs in
        /// finally, so settings are saved even if tracking throws. Unlike OnExit,
        /// StoreSubscriptionData is not called on this path.
        /// </summary>
        protected virtual void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            _sessionEnded = true;
            e.Cancel = false;
            try
            {
                try
                {
                    OnTrackStop(true);
                }
                catch (Exception ex)
                {
                    Log?.Error(ex);
                }
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Skipped after SessionEnding, which already cleaned up, and after a single-instance exit,
        /// where nothing was initialized. CleanUp comes last because it shuts the log down, and the
        /// earlier steps still log.
        /// </summary>
        protected virtual void OnExit(object sender, ExitEventArgs e)
        {
            if (!_sessionEnded && !IsShuttingDownFromSingleInstance)
            {
                Log?.Info("Exiting application");
                OnTrackStop(false);
                StoreSubscriptionData();
                CleanUp();
            }
        }

        /// <summary>
        /// Only for login-enabled apps, and never during install or uninstall runs. The two saves
        /// are in separate try blocks, so a failure while saving login data does not prevent
        /// LastApplicationType from being stored.
        /// </summary>
        private static void StoreSubscriptionData()
        {
            if (AppInformation.Features.LoginEnabled && !InstallMode && !UninstallMode)
            {
                try
                {
                    CynoRiaFacade.SaveLoginData();
                }
                catch (Exception ex)
                {
                    Log?.Error("Error while storing subscription life time", ex);
                }

                try
                {
                    if (Settings != null)
                    {
                        Settings.LastApplicationType = PrinoTiaFacade.ApplicationType;
                        Settings.Save();
                    }
                }
                catch (Exception ex)
                {
                    Log?.Error("Error while storing last application type", ex);
                }
            }
        }

        /// <summary>
        /// Records the running version and clears IsFirstStart before saving. Log.Shutdown is in
        /// finally, so the logger is shut down even when saving fails; afterwards the log should
        /// not be used.
        /// </summary>
        protected virtual void CleanUp()
        {
            try
            {
                if (Settings != null)
                {
                    Settings.Version = AppInformation.Version;
                    Settings.IsFirstStart = false;
                    Settings.Save();
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Error while cleaning up", ex);
            }
            finally
            {
                Log?.Shutdown();
            }
        }

        /// <summary>
        /// Default approves every close. Subclasses can override it to ask the user or to finish
        /// work, and returning false keeps the main window open.
        /// </summary>
        protected virtual Task<bool> RequestCloseApprovalAsync() => Task.FromResult(true);

        /// <summary>
        /// Returns false without touching the window when approval is refused. It returns true even
        /// when MainWindow is null or already closing; the second case is left to the close already
        /// under way.
        /// </summary>
        public async Task<bool> TryCloseMainWindowAsync()
        {
                bool approved = await RequestCloseApprovalAsync();
                if (!approved) return false;

                _closeApproved = true;
                if (!_isMainWindowClosing)   // nur wenn nicht eh schon schließend
                    MainWindow?.Close();

                return true;
        }

        /// <summary>
        /// The close is never cancelled here. The handler stores the geometry first, while the
        /// window is still in its final state, and then shows the tip or restricted screen modally
        /// before the window goes away.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (IsShuttingDownFromSingleInstance)      // <- Bypass!
                return;

            _isMainWindowClosing = true;
            StoreWindowSizeAndPosition(sender as Window);

            if (AppInformation.Features.TipScreen)
            {
                ShowTipScreen();
            }

            // The restricted screen appears on close only for login-enabled apps whose current
            // ApplicationType is Restricted.
            if (AppInformation.Features.LoginEnabled && PrinoTiaFacade.ApplicationType == ApplicationType.Restricted)
            {
                ShowRestrictedScreen();
            }
        }

        #endregion
        #endregion Events

        #region SettingsExportImport

        /// <summary>
        /// Off by default. When a subclass turns it on, startup applies a pending import and
        /// PrepareSettingsExport builds the export configuration.
        /// </summary>
        protected virtual bool IsSettingsExportImportEnabled => false;
        /// <summary>
        /// Sets which settings versions an import will accept. The default is SameMajor.
        /// </summary>
        protected virtual VersionCompatibility SettingsImportVersionCompatibility => VersionCompatibility.SameMajor;

        /// <summary>
        /// Builds the configuration from the folder and file hooks. Any exception is logged, and
        /// SettingsExportImportConfiguration keeps its earlier value, which is null on a first run.
        /// </summary>
        protected virtual void PrepareSettingsExport()
        {
            try
            {
                if (IsSettingsExportImportEnabled)
                {
                    var foldersForExport = ProvideFoldersForSettingsExport();
                    var filesForExport = ProvideFilesForSettingsExport();
                    SettingsExportImportConfiguration =
                        new SettingsExportImportConfiguration(SettingsImportVersionCompatibility,
                            foldersForExport, filesForExport);
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Error while preparing settings export", ex);
            }
        }

        /// <summary>
        /// Runs during startup, before InitializeLanguage. Files from the SettingsImport folder are
        /// copied over the application settings directory, the JSON settings are reloaded as T, and
        /// the import leftovers are removed. If any step throws, the catch block below recovers.
        /// </summary>
        protected virtual void ReplaceSettingsWithImport<T>() where T : BaseSettings
        {
            Log?.Info("Replacing settings with import");
            string applicationSettingsDirectory = ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation);
            string importDirectory = Path.Combine(applicationSettingsDirectory, "SettingsImport");
            try
            {
                SettingsExportImportHelper.ReplaceSettings(importDirectory, applicationSettingsDirectory);
                Log?.Info("Loading imported settings");
                // After this line Settings is the imported object, so the ReplaceSettingsOnRestart
                // value now comes from the imported file.
                Settings = (T)BaseSettings.Load<T>(ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformation));

                Log?.Info("Cleaning up after settings import");
                SettingsExportImportHelper.CleanUpAfterImport(applicationSettingsDirectory);
            }
            catch (Exception e)
            {
                Log?.Error("Error while importing new settings", e);
                // Recovery unpacks SettingsBackup.zip over the settings directory. It then
                // reloads, clears ReplaceSettingsOnRestart and saves, so the failed import is not
                // attempted again on the next start.
                string backUpFile = Path.Combine(applicationSettingsDirectory, "SettingsBackup.zip");
                bool backUpRestored = SettingsExportImportHelper.ExtractZipFile(Log,AppInformation, backUpFile, applicationSettingsDirectory);
                if (backUpRestored)
                {
                    Settings = (T)BaseSettings.Load<T>(ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformation));
                    Settings.ReplaceSettingsOnRestart = false;
                    Settings.Save();
                }
                else
                {
                    // When the backup cannot be restored, nothing here clears
                    // ReplaceSettingsOnRestart, and Settings keeps whatever value it held before
                    // the failure.
                    Log?.Error("Error while restoring settings backup after import failed");
                }
                // Runs before InitializeLanguage, so the language is set up here for the message.
                Language ??= new Language(Settings.Language, Log);
                AbMessageBox.Show(Language.GetTranslation("MinoDor.SettingsImportExport.Import.Error.LoadOldSetting"), 
                    Language.GetTranslation("MinoDor.SettingsImportExport.Import.Error"),
                    MessageBoxButton.OK, AbMessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The default export holds only the settings JSON file. Subclasses can add further files
        /// by overriding this method.
        /// </summary>
        protected virtual List<string> ProvideFilesForSettingsExport()
        {
            return new List<string>(){"Settings.json"};
        }

        /// <summary>
        /// Null means no extra folders are exported. The value is passed unchanged into
        /// SettingsExportImportConfiguration.
        /// </summary>
        protected virtual Dictionary<string, List<string>> ProvideFoldersForSettingsExport()
        {
            return null;
        }

        #endregion SettingsExportImport

        #region Splashscreen

        /// <summary>
        /// Off by default. ShowSplashScreen also skips the splash in minimized mode, even when this
        /// property is on.
        /// </summary>
        protected virtual bool IsSplashScreenEnabled => false;

        /// <summary>
        /// A null or empty path makes ShowSplashScreen fall back to its fixed default image
        /// resource.
        /// </summary>
        protected virtual string GetSplashScreenResourcePath()
        {
            return null;
        }

        #endregion Splashscreen

        #region Screens

        /// <summary>
        /// Builds the parameter from the current subscription data. The last argument hands
        /// PostOpenWebsiteUrlAction to the screen as an action, so the screen can trigger the
        /// logout and re-registration sequence.
        /// </summary>
        protected virtual SubscriptionScreenParameter GetSubscriptionScreenParameter()
        {
            var parameter = new SubscriptionScreenParameter(AppInformation, Language,
                CynoRiaFacade.GetSubscriptionData(),
                null, null, null, async () => await PostOpenWebsiteUrlAction());

            // Called after all base fields are set, so an override can read them and change or
            // extend them.
            ConfigureFeatureScreenParameter(parameter);
            
            return parameter;
        }

        /// <summary>
        /// AppInformation and Language are set here, but ShowTipScreen still fills AppInformation
        /// again if an override returns a parameter without it.
        /// </summary>
        protected virtual TipScreenParameter GetTipScreenParameter()
        {
            var parameter = new TipScreenParameter
            {
                AppInformation = AppInformation, 
                Language = Language
            };

            ConfigureFeatureScreenParameter(parameter);
            
            return parameter;
        }
        
        protected virtual RestrictedScreenParameter GetRestrictedScreenParameter()
        {
            var parameter = new RestrictedScreenParameter
            {
                AppInformation = AppInformation, 
                Language = Language
            };

            ConfigureFeatureScreenParameter(parameter);
            
            return parameter;
        }

        /// <summary>
        /// 30 is both the maximum and the fallback. If TrialDaysLeft throws
        /// InvalidOperationException, ItemsLeft becomes 30, so the trial is shown as still running
        /// rather than over.
        /// </summary>
        protected virtual TrialScreenParameter GetTrialScreenParameter()
        {
            const int maxItems = 30; // Default

            var trialScreenParameter = new TrialScreenParameter
            {
                AppInformation = AppInformation,
                Language = Language,
                MaxItems = maxItems
            };
            
            try
            {
                trialScreenParameter.ItemsLeft = PrinoTiaFacade.TrialDaysLeft(maxItems);
            }
            catch (InvalidOperationException ex)
            {
                Log?.Error(ex);
                trialScreenParameter.ItemsLeft = maxItems;
            }

            // The test overrides are applied after the real value, in this order. Giving
            // -testTrial15 together with -testTrialOver ends with 0, because the later assignment
            // wins.
            if (TestTrial15Mode)
            {
                trialScreenParameter.ItemsLeft = 15;
            }

            if (TestTrialOverMode || TestTrialOverFirstTimeMode)
            {
                trialScreenParameter.ItemsLeft = 0;
            }

            // Clearing IsExpired makes ShowTrialScreen treat this as the first time the trial is
            // over, so the first-time variant of the over screen appears on every test run.
            if (TestTrialOverFirstTimeMode)
            {
                Settings.IsExpired = false;
            }

            ConfigureFeatureScreenParameter(trialScreenParameter);
            
            return trialScreenParameter;
        }

        /// <summary>
        /// If the days left cannot be read, the value falls back to 0, which ShowLicenseInformation
        /// treats as expired: it shows the license dialog and shuts down with code 1.
        /// </summary>
        protected virtual LicenseScreenParameter GetLicenseScreenParameter()
        {
            var parameter = new LicenseScreenParameter
            {
                AppInformation = AppInformation, 
                Language = Language
            };

            try
            {
                parameter.DaysLeft = PrinoTiaFacade.GetDaysUntilLicenseExpires();
            }
            catch (InvalidOperationException ex)
            {
                Log?.Error("Error while retrieving license days left", ex);
                parameter.DaysLeft = 0;
            }

            // -testLicenseExpired is checked last, so with both license switches the result is 0,
            // not 6. Unlike the other screen getters, this method does not call
            // ConfigureFeatureScreenParameter.
            if (TestLicenseExpiresMode)
            {
                parameter.DaysLeft = 6;
            }

            if (TestLicenseExpiredMode)
            {
                parameter.DaysLeft = 0;
            }
            
            return parameter;
        }

        /// <summary>
        /// Empty by default. The subscription, tip, restricted and trial getters call it as their
        /// last step before returning.
        /// </summary>
        protected virtual void ConfigureFeatureScreenParameter(FeatureScreenParameter parameter)
        {
            
        }
        
        #endregion Screens

        #region TelemetryTrackingEvents

        /// <summary>
        /// The install event goes through SendOrAddEventTelemetry, which sends it or keeps it,
        /// unlike the start and stop events, which are always added locally first.
        /// </summary>
        protected virtual void OnTrackInstall()
        {
            DrabeRexFacade.SendOrAddEventTelemetry("application", "install");
        }

        /// <summary>
        /// The uninstall event is stored first and then flushed straight away, because an uninstall
        /// run ends right after this and no later start would send it.
        /// </summary>
        protected virtual void OnTrackUninstall()
        {
            DrabeRexFacade.AddLocalEventTelemetry("application", "uninstall", false);
            if (DrabeRexFacade.GetTelemetryEntryCount() > 0)
            {
                DrabeRexFacade.SendLocalTelemetry(true);
            }
        }

        /// <summary>
        /// Adds the start event with the autorun flag and then sends everything stored, including
        /// shutdown events that an earlier session ending left unsent.
        /// </summary>
        protected virtual void OnTrackStart(bool autorun)
        {
            DrabeRexFacade.AddLocalEventTelemetry("application", "start", autorun);
            if (DrabeRexFacade.GetTelemetryEntryCount() > 0)
            {
                DrabeRexFacade.SendLocalTelemetry(true);
            }
        }

        /// <summary>
        /// Nothing is tracked in install or uninstall runs. When the system is shutting down, the
        /// event is only stored, and the next OnTrackStart sends it. A tracking failure is logged
        /// so that exit can continue.
        /// </summary>
        protected virtual void OnTrackStop(bool systemShutdown)
        {
            if (!InstallMode && !UninstallMode)
            {
                try
                {
                    DrabeRexFacade.AddLocalEventTelemetry("application", "shutdown", systemShutdown);
                    if (!systemShutdown && DrabeRexFacade.GetTelemetryEntryCount() > 0)
                    {
                        DrabeRexFacade.SendLocalTelemetry(true);
                    }
                }
                catch (Exception ex)
                {
                    Log?.Error("Error while tracking shutdown", ex);
                }
            }
        }

        #endregion TelemetryTrackingEvents

        #region CommandLineParameters

        /// <summary>
        /// Empty hooks called from EvaluateCommandLineParameters after all flags are set. In
        /// install and uninstall runs Shutdown follows directly, so these hooks run their work
        /// synchronously before the exit.
        /// </summary>
        protected virtual void OnInstallMode()
        {
        }

        protected virtual void OnUninstallMode()
        {
        }

        protected virtual void OnSilentMode()
        {
        }

        protected virtual void OnMinimizedMode()
        {
        }

        /// <summary>
        /// Called before the logger exists. DebugMode set here is read by InitializeLogger,
        /// ConfigureLogInitializationOptions and InitializeBugReporter.
        /// </summary>
        protected virtual void OnDebugMode()
        {
            AppInformation.DebugMode = true;
        }

        /// <summary>
        /// MessageBox.Show blocks until the box is dismissed. Startup continues afterwards, because
        /// -info does not stop the normal path.
        /// </summary>
        protected virtual void OnInfoMode()
        {
            MessageBox.Show("PromoTag: " + AppInformation.PromoTag);
        }
        
        #region TestModes

        /// <summary>
        /// Runs during command-line evaluation, before the registration check and the update check
        /// that use AppInformation.
        /// </summary>
        protected virtual void OnTestMode()
        {
            AppInformation.Version = 0.0001;
        }

        /// <summary>
        /// Switches the app to license mode under a test company name, so the per-company data
        /// folder points to a separate test folder. That folder is deleted recursively before the
        /// license screens are shown, which gives every test run a fresh state.
        /// </summary>
        private void OnTestLicenseMode()
        {
            AppInformation.Features.UseLicense = true;
            AppInformation.CompanyName = "Obrotia-Test";

            PrinoTiaFacade.Compose(AppInformation, Log, Language,
                PrinoTiaType.License);

            var testDirectory = ApplicationPathHelper.GetCompanyLocalAppDataPath(AppInformation.CompanyName);

            if (Directory.Exists(testDirectory))
            {
                Directory.Delete(testDirectory, true);
            }

            ShowLicenseInformation();
        }

        /// <summary>
        /// Guard.ThrowIfNull throws when ClientId or ClientSecret is missing from
        /// AdditionalParameters. The subscription services are composed under the test company name
        /// before any screen is built.
        /// </summary>
        private void OnTestSubscriptionMode()
        {
            AppInformation.AdditionalParameters.TryGetValue("ClientId", out var clientId);
            AppInformation.AdditionalParameters.TryGetValue("ClientSecret", out var clientSecret);

            Guard.ThrowIfNull(clientId, "ClientId");
            Guard.ThrowIfNull(clientSecret, "ClientSecret");

            AppInformation.Features.LoginEnabled = true;
            AppInformation.CompanyName = "Obrotia-Test";

            var configuration = new CynoRiaConfiguration(AppInformation.AppId,
                AppInformation.AppName, clientId, clientSecret);

            PrinoTiaFacade.Compose(AppInformation, Log, Language,
                PrinoTiaType.Subscription, "", configuration, null, null, Settings);
            CynoRiaFacade.Compose(Log, configuration, AppInformation);

            SubscriptionScreenParameter parameter = null;

            // Expired uses an expiry one day in the past and expiring uses five days ahead.
            // Renewed uses 300 days ahead, with earlier data that expired now, so a previous and a
            // new period can be compared.
            if (TestSubscriptionExpiredMode)
            {
                parameter = GetTestSubscriptionScreenParameter(-1);
            }
            else if (TestSubscriptionExpiresMode)
            {
                parameter = GetTestSubscriptionScreenParameter(5);
            }
            else if (TestSubscriptionRenewedMode)
            {
                parameter = GetTestSubscriptionScreenParameter(300, new SubscriptionData { LicenseExp = DateTimeProvider.UtcNow });
            }

            ShowSubscriptionScreen(parameter);
        }
        
        #endregion TestModes
        
        /// <summary>
        /// The registration name combines a fixed prefix with AppName, so two apps with different
        /// AppName values do not block each other. A false result makes Startup shut this instance
        /// down.
        /// </summary>
        protected virtual bool InitializeSingleInstance()
        {
            return SingleInstance.Register("Obrotia." + AppInformation.AppName,
                new ShowApplicationCommand(), true);
        }

        protected virtual void EvaluateDebugCommandLineParameter()
        {
            // Uses the same exact, case-sensitive match as the other switches, but runs before the
            // logger is created.
            if (Environment.GetCommandLineArgs().Any(arg => arg == DebugParameter))
            {
                OnDebugMode();
            }
        }

        /// <summary>
        /// All flags are set before any are acted on. The order of the checks is the priority
        /// order: install and uninstall first, then the bug reporter and license/subscription
        /// tests, which stop startup without calling Shutdown, then login and registration tests,
        /// which shut down when they have finished. The remaining switches only set a mode and let
        /// startup go on.
        /// </summary>
        protected virtual bool EvaluateCommandLineParameters()
        {
            // Every flag is read before any of them is acted on, so the order of the switches on
            // the command line never matters; only the order of the checks below does.
            InstallMode = Environment.GetCommandLineArgs().Any(arg => arg == InstallParameter);
            UninstallMode = Environment.GetCommandLineArgs().Any(arg => arg == UninstallParameter);
            SilentMode = Environment.GetCommandLineArgs().Any(arg => arg == SilentParameter);
            MinimizedMode = Environment.GetCommandLineArgs().Any(arg => arg == MinimizedParameter);

            TestLicenseExpiresMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLicenseExpiresParameter);
            TestLicenseExpiredMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLicenseExpiredParameter);
            TestLicenseOverFirstTimeMode = Environment.GetCommandLineArgs()
                .Any(arg => arg == TestLicenseOverFirstTimeParameter);

            TestSubscriptionExpiresMode =
                Environment.GetCommandLineArgs().Any(arg => arg == TestSubscriptionExpiresParameter);
            TestSubscriptionExpiredMode =
                Environment.GetCommandLineArgs().Any(arg => arg == TestSubscriptionExpiredParameter);
            TestSubscriptionRenewedMode =
                Environment.GetCommandLineArgs().Any(arg => arg == TestSubscriptionRenewedParameter);

            TestMode = Environment.GetCommandLineArgs().Any(arg => arg == TestParameter);
            TestTrial15Mode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrial15Parameter);
            TestTrialOverMode = Environment.GetCommandLineArgs().Any(arg => arg == TestTrialOverParameter);
            TestTrialOverFirstTimeMode = Environment.GetCommandLineArgs()
                .Any(arg => arg == TestTrialOverFirstTimeParameter);

            BugReporterMode = Environment.GetCommandLineArgs().Any(arg => arg == BugReporterParameter);
            TestRegistrationMode = Environment.GetCommandLineArgs().Any(arg => arg == TestRegistrationParameter);
            TestLoginMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLoginParameter);
            TestLoginOnlyMode = Environment.GetCommandLineArgs().Any(arg => arg == TestLoginOnlyParameter);
            InfoMode = Environment.GetCommandLineArgs().Any(arg => arg == InfoParameter);
            AutorunMode = Environment.GetCommandLineArgs().Any(arg => arg == AutorunParameter);
            ShowRegistrationMode = Environment.GetCommandLineArgs().Any(arg => arg == ShowRegistrationParameter);

            // Install records telemetry and grants controlled-folder access before the subclass
            // hook runs. Shutdown returns immediately, so OnExit runs later, and its own
            // InstallMode checks skip tracking and subscription data.
            if (InstallMode)
            {
                OnTrackInstall();
                
                ProvideAccessToControlledFolder();
                
                OnInstallMode();
                Shutdown();
                
                return false;
            }

            if (UninstallMode)
            {
                OnTrackUninstall();
                OnUninstallMode();
                Shutdown();

                return false;
            }
  
            // No Shutdown here. The process keeps running after the bug-report popup, because
            // ShutdownMode is still the default at this point and Startup then returns.
            if (BugReporterMode)
            {
                OnBugReporterMode();
                return false;
            }

            if (TestLicenseExpiresMode || TestLicenseExpiredMode || TestLicenseOverFirstTimeMode)
            {
                OnTestLicenseMode();
                return false;
            }

            if (TestSubscriptionExpiresMode || TestSubscriptionExpiredMode || TestSubscriptionRenewedMode)
            {
                OnTestSubscriptionMode();
                return false;
            }

            // The trial tests only enable the Expires feature and fall through. Normal startup
            // continues, and the forced ItemsLeft value takes effect when the trial screen is
            // built.
            if (TestTrial15Mode || TestTrialOverMode || TestTrialOverFirstTimeMode)
            {
                AppInformation.Features.Expires = true;
            }

            if (TestLoginMode)
            {
                // These tests shut the app down when they have finished; closing a dialog must not.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                OnTestLoginMode();
                return false;
            }

            if (TestLoginOnlyMode)
            {
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                OnTestLoginOnlyMode();
                return false;
            }

            if (TestRegistrationMode)
            {
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                OnTestRegistrationMode();
                return false;
            }

            if (InfoMode)
            {
                OnInfoMode();
            }

            if (TestMode)
            {
                OnTestMode();
            }

            if (SilentMode)
            {
                OnSilentMode();
            }

            if (MinimizedMode)
            {
                OnMinimizedMode();
            }

            // -showRegistration only has an effect for login-enabled apps. It makes the next
            // registration check show the registration window.
            if (ShowRegistrationMode && AppInformation.Features.LoginEnabled)
            {
                PrinoTiaFacade.ForceShowRegistrationWindow();
            }

            return true;
        }

        #endregion CommandLineParameters

        #region SplashScreen

        /// <summary>
        /// The default image path is used when GetSplashScreenResourcePath returns null or empty.
        /// Show(false) turns off the splash's own automatic closing, so HideSplashScreen has to
        /// close it.
        /// </summary>
        protected virtual void ShowSplashScreen()
        {
            if (IsSplashScreenEnabled && !MinimizedMode)
            {
                var resourcePath = GetSplashScreenResourcePath();
                if (string.IsNullOrEmpty(resourcePath))
                {
                    _splashScreen =
                        new SplashScreen(Assembly.GetEntryAssembly(), "/Resources/Images/SplashScreen.png");
                }
                else
                {
                    _splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), resourcePath);
                }

                _splashScreen.Show(false);
            }

            Log?.Info("ShowSplashScreen called");
        }

        protected virtual void HideSplashScreen()
        {
            // TimeSpan.Zero closes the splash at once, without a fade-out.
            _splashScreen?.Close(TimeSpan.Zero);
            Log?.Info("HideSplashScreen called");
        }

        #endregion SplashScreen

        #region ModalWindow

        protected virtual void BeforeShowModalWindow(Window window)
        {
        }

        protected virtual void AfterShowModalWindow(Window window)
        {
        }

        /// <summary>
        /// Opens a <see cref="Window"/> as a dialog.
        /// Ensures that the <see cref="Window"/> does not open as application modal.
        /// Also ensures that if the <see cref="Window"/> is opened during startup it will be
        /// extracted from the taskbar.
        /// </summary>
        /// <param name="window">The window to open as dialog.</param>
        /// <returns>The result of the dialog.</returns>
        public bool? ShowModalWindow(Window window)
        {
            // WPF makes the first window created the MainWindow when none has been set. During
            // startup that can be one of these screen windows, so a dialog gets an owner only when
            // MainWindow is none of them.
            if (MainWindow != null && !(MainWindow is LoginRegistrationWindow) && !(MainWindow is RestrictedScreenWindow) && !(MainWindow is RestrictedFunctionLimitationWindow)
                && !(MainWindow is SubscriptionScreenWindow) && !(MainWindow is SubscriptionActivatedScreenWindow)
                && !(MainWindow is LicenseScreenWindow) && !(MainWindow is LanvenexRegistrationWindow)
                && !(MainWindow is TrialRunningScreenWindow) && !(MainWindow is TrialOverScreenWindow) && !(MainWindow is TrialFunctionLimitationScreenWindow)
                && !(MainWindow is FreeScreenWindow) && !(MainWindow is TipScreenWindow) && !(MainWindow is TipFunctionLimitationWindow))
            {
                window.Owner = MainWindow;
            }

            // Without an owner, the dialog stays in the taskbar and is centered on screen. With an
            // owner, it is taken out of the taskbar and centered on the owner.
            if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                window.ShowInTaskbar = false;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            BeforeShowModalWindow(window);

            // AfterShowModalWindow is in finally, so the hook runs even if ShowDialog throws, and
            // the pair stays balanced.
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                AfterShowModalWindow(window);
            }
        }

        #endregion ModalWindow

        #region ShowScreens

        protected virtual void ShowTipScreen()
        {
            var tipScreenParameter = GetTipScreenParameter();
            // Fills AppInformation only when an overridden GetTipScreenParameter left it null,
            // because the window constructor below needs it.
            if (tipScreenParameter.AppInformation == null)
            {
                tipScreenParameter.AppInformation = AppInformation;
            }

            var tipScreenWindow = new TipScreenWindow(tipScreenParameter, Log)
            {
                Title = AppInformation.Title
            };

            ShowModalWindow(tipScreenWindow);
        }
        
        protected virtual void ShowRestrictedScreen()
        {
            // Same fallback as in ShowTipScreen, but this builds a RestrictedScreenWindow.
            var restrictedScreenParameter = GetRestrictedScreenParameter();
            if (restrictedScreenParameter.AppInformation == null)
            {
                restrictedScreenParameter.AppInformation = AppInformation;
            }

            var tipScreenWindow = new RestrictedScreenWindow(restrictedScreenParameter, Log)
            {
                Title = AppInformation.Title
            };

            ShowModalWindow(tipScreenWindow);
        }

        protected virtual void ShowSubscriptionScreen(SubscriptionScreenParameter parameter = null)
        {
            if (AppInformation.Features.LoginEnabled)
            {
                // An explicit parameter, used by the subscription tests, takes precedence over the
                // one prepared at startup. When both are null, no screen is shown, but
                // LastApplicationType is still updated below.
                var parameterToShow = parameter ?? _subscriptionScreenParameter;

                if (parameterToShow != null)
                {
                    // The first branch shows the expiring, renewed or expired window at most once
                    // per process. When an expired subscription's window closes,
                    // OnSubscriptionExpired runs the logout.
                    if (!_subscriptionScreenShown &&
                        (parameterToShow.Expiring || parameterToShow.Renewed || parameterToShow.Expired))
                    {
                        _subscriptionScreenShown = true;

                        var subscriptionScreenWindow = new SubscriptionScreenWindow(parameterToShow, Log)
                        {
                            Title = AppInformation.Title
                        };

                        subscriptionScreenWindow.Closed += (sender, e) =>
                        {
                            if (parameterToShow.Expired)
                            {
                                OnSubscriptionExpired();
                            }
                        };

                        ShowModalWindow(subscriptionScreenWindow);
                    }
                    else if (!Settings.SubscriptionActivatedScreenShown &&
                             Settings.LastApplicationType != ApplicationType.Unrestricted &&
                             PrinoTiaFacade.ApplicationType == ApplicationType.Unrestricted)
                    {
                        // This screen appears once for an installation, because its flag lives in
                        // Settings. It is shown only when the app has just changed into
                        // Unrestricted from some other stored type.
                        DrabeRexFacade.AddLocalEventTelemetry("application", "application_type_unrestricted");
                        Settings.SubscriptionActivatedScreenShown = true;
                        var subscriptionActivatedScreenWindow =
                            new SubscriptionActivatedScreenWindow(parameterToShow)
                            {
                                Title = AppInformation.Title
                            };
                        ShowModalWindow(subscriptionActivatedScreenWindow);
                    }
                }

                // Storing the current type right away means the change into Unrestricted is
                // detected only once. Later calls then see LastApplicationType equal to the
                // current type.
                if (Settings.LastApplicationType != PrinoTiaFacade.ApplicationType)
                {
                    Settings.LastApplicationType = PrinoTiaFacade.ApplicationType;
                    Settings.Save();
                }
            }
        }

        protected virtual async Task OnSubscriptionExpired()
        {
            try
            {
                // The logout is awaited before the check in finally, so ApplicationType already
                // reflects the logout when it is read.
                await CynoRiaFacade.StartLogoutAsync();
            }
            finally
            {
                // After logout, failed or not, ApplicationType is checked again. The app exits only
                // if it is still unrestricted; otherwise it keeps running in the reduced mode.
                if (PrinoTiaFacade.ApplicationType == ApplicationType.Unrestricted)
                {
                    Shutdown(1);
                }
            }
        }

        /// <summary>
        /// Exit code 1, the same code used for failed startup checks. Subclasses can override this
        /// to keep the app running after the trial ends.
        /// </summary>
        protected virtual void OnTrialExpired()
        {
            Shutdown(1);
        }

        /// <summary>
        /// Does nothing unless Features.Expires is set. A null trial parameter in that case is
        /// treated as an error and throws.
        /// </summary>
        protected virtual void ShowTrialScreen()
        {
            if (AppInformation.Features.Expires)
            {
                var trialScreenParameter = GetTrialScreenParameter();
                if (trialScreenParameter == null)
                {
                    throw new InvalidOperationException(
                        "AppInformation.Features.Expires is true and TrialScreenParameter is null");
                }

                // An over trial shows the first-time variant of the window only when it was not
                // already recorded as expired, or when the first-time test is active. IsExpired is
                // then saved, an ArgumentException from Save is only logged, and the app exits.
                if (trialScreenParameter.ItemsLeft <= 0)
                {
                    var trialOverScreenWindow =
                        new TrialOverScreenWindow(trialScreenParameter, TestTrialOverFirstTimeMode || !Settings.IsExpired, Log)
                        {
                            Title = AppInformation.Title
                        };
                    ShowModalWindow(trialOverScreenWindow);
                    Settings.IsExpired = true;
                    try
                    {
                        Settings.Save();
                    } catch (ArgumentException ex)

                    {
                        Log?.Error(ex);
                    }
                    OnTrialExpired();
                }
                else
                {
                    // A running trial clears an expired mark left from before, so the next time
                    // the trial is over it counts as the first time again.
                    if (Settings.IsExpired)
                    {
                        try
                        {
                            Settings.IsExpired = false;
                            Settings.Save();
                        }
                        catch (ArgumentException ex)
                        {
                            Log?.Error(ex);
                        }
                    }
                    var trialScreenWindow = new TrialRunningScreenWindow(trialScreenParameter, Log)
                    {
                        Title = AppInformation.Title
                    };
                    ShowModalWindow(trialScreenWindow);
                }
            }
        }

        /// <summary>
        /// Exit code 1. ShowLicenseInformation calls this right after the modal license dialog has
        /// closed.
        /// </summary>
        protected virtual void OnLicenseExpired()
        {
            Shutdown(1);
        }

        protected virtual void ShowLicenseInformation()
        {
            if (AppInformation.Features.UseLicense)
            {
                var licenseScreenParameter = GetLicenseScreenParameter();
                if (licenseScreenParameter == null)
                {
                    throw new InvalidOperationException(
                        "AppInformation.Features.UseLicense is true and LicenseScreenParameter is null");
                }

                // int.MaxValue means there is no expiry to report, so no screen and no
                // notification appear.
                if (licenseScreenParameter.DaysLeft == int.MaxValue) return;

                // 0 or fewer days shows the dialog and then shuts down. Exactly 14 days, or any
                // number from 7 down to 1, warns the user; for example 14 and 5 warn, while 10 and
                // 8 do not.
                if (licenseScreenParameter.DaysLeft <= 0)
                {
                    ShowLicenseScreenDialog(licenseScreenParameter);
                    OnLicenseExpired();
                }
                else if (licenseScreenParameter.DaysLeft == 14 || licenseScreenParameter.DaysLeft <= 7)
                {
                    // In minimized or silent mode, a non-modal notification is used instead of the
                    // dialog, so no window interrupts the user.
                    if (MinimizedMode || SilentMode)
                    {
                        ShowLicenseNotification(licenseScreenParameter);
                    }
                    else
                    {
                        ShowLicenseScreenDialog(licenseScreenParameter);
                    }
                }
            }
        }

        protected virtual void ShowLicenseScreenDialog(LicenseScreenParameter parameter)
        {
            // The first-time flag comes from Settings.IsExpired, which is written only by the
            // trial screen, or is forced by -testLicenseOverFirstTime.
            var licenseScreenWindow =
                new LicenseScreenWindow(parameter, TestLicenseOverFirstTimeMode || !Settings.IsExpired, Log)
                {
                    Title = AppInformation.Title
                };
            ShowModalWindow(licenseScreenWindow);
        }

        protected virtual void ShowLicenseNotification(LicenseScreenParameter parameter)
        {
            // NotificationManager is created during startup, before command-line evaluation, so
            // null here means this method was called before startup reached that step.
            if (NotificationManager == null)
            {
                throw new InvalidOperationException(
                    "AppInformation.Features.UseLicense is true and NotificationManager is null");
            }

            var viewModel = new LicenseNotificationViewModel(parameter);
            var notification = new LicenseNotificationView
            {
                DataContext = viewModel
            };

            NotificationManager.AddNotification(notification);
        }

        #endregion ShowScreens

        #region ShowMainWindow

        /// <summary>
        /// CreateMainWindow must not return null. The closing flag is cleared because this method
        /// runs again when PostOpenWebsiteUrlAction restarts the sequence after the earlier window
        /// closed.
        /// </summary>
        protected virtual void ShowMainWindow()
        {
            var window = CreateMainWindow() ?? throw new InvalidOperationException("MainWindow is null");
            MainWindow = window;
            _isMainWindowClosing = false;
            
            // Handlers are attached before Show, so Loaded and ContentRendered fire for the first
            // display.
            window.Closing += MainWindow_Closing;
            window.Loaded += MainWindow_Loaded;
            window.ContentRendered += MainWindow_Rendered;
            window.StateChanged += MainWindow_StateChanged;

            // In minimized mode the window starts minimized unless the subscription has expired;
            // in that case it stays visible so the expired screen can be seen.
            if (MinimizedMode && !(_subscriptionScreenParameter?.Expired ?? false))
            {
                MainWindow.WindowState = WindowState.Minimized;
            }

            // From here on, closing the main window ends the application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            window.Show();
            Log?.Info("MainWindow shown");
        }

        #endregion ShowMainWindow

        #region Inializations

        /// <summary>
        /// Both branches differ only in the level, Debug or Info. The level is chosen from the
        /// static AppInformation, which Startup assigns before calling this method, and the other
        /// arguments are passed through unchanged.
        /// </summary>
        protected virtual void InitializeLogger(AppInformation appInformation)
        {
            if (AppInformation.DebugMode)
            {
                Log = new Log(appInformation, TorteTroInfo.VersionFormatted,
                    CytaLinLevel.Debug, null, 50, -1, -1, "Log4Net",
                    ConfigureLogInitializationOptions);
            }
            else
            {
                Log = new Log(appInformation, TorteTroInfo.VersionFormatted,
                    CytaLinLevel.Info, null, 50, -1, -1, "Log4Net",
                    ConfigureLogInitializationOptions);
            }

            Log?.Info("Logger initialized");
        }

        /// <summary>
        /// Outside debug mode, ClientId and ClientSecret are excluded from the additional
        /// parameters that are logged.
        /// </summary>
        protected virtual void ConfigureLogInitializationOptions(LogInitializationOptions options)
        {
            if (!AppInformation.DebugMode)
            {
                options.ExcludedAdditionalParameters.Add("ClientId");
                options.ExcludedAdditionalParameters.Add("ClientSecret");
            }
        }

        /// <summary>
        /// The culture may be null when no language was selected; it is passed to DrabeRexFacade
        /// unchanged.
        /// </summary>
        protected virtual void InitializeTelemetry(AppInformation appInformation, LanguageMeta language, ICytaLin logger)
        {
            DrabeRexFacade.Compose(appInformation, language?.CultureInfo, 100, logger);
            Log?.Info("Telemetry initialized");
        }

        protected virtual void InitializeBugReporter()
        {
            // The condition is the same as "not debug mode, or no debugger attached". With a
            // debugger attached in debug mode, the default handler is left out so exceptions reach
            // the debugger, and a debug handler is installed only when XamlDebugMode is on.
            if (!AppInformation.DebugMode || (AppInformation.DebugMode && !Debugger.IsAttached))
            {
                AbBugReporterDefault.SetupExceptionHandling(Current,
                    AbBugReporterDefault.GetDefaultExceptionHandler(HandleException));
                Log?.Info("BugReporter initialized");
            }
            else if(AppInformation.XamlDebugMode)
            {
                AbBugReporterDefault.SetupExceptionHandling(Current,
                    new DebugExceptionHandler());
                Log?.Info("BugReporter initialized");
            }
        }

        /// <summary>
        /// Starts from a fresh BaseSettings at the configuration path. A stored file replaces it
        /// only when it loads to a non-null value. On an exception the bad file is backed up and
        /// the fresh settings are used, so a corrupt file does not stop startup.
        /// </summary>
        protected virtual ISettings InitializeSettings(AppInformation appInformation)
        {
            string configurationPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            ISettings settings = new BaseSettings(configurationPath);

            try
            {
                if (File.Exists(configurationPath))
                {
                    var loadedSettings = BaseSettings.Load(configurationPath);
                    settings = loadedSettings ?? settings;
                }
            }
            catch (Exception ex)
            {
                Log?.Error("Loading settings failed!", ex);
                SettingsFileBackupHelper.BackupInvalidSettingsFile(Log, configurationPath);
            }

            return settings;
        }

        protected virtual LanguageMeta InitializeLanguage(string language = null, ICytaLin logger = null)
        {
            // Settings.Language is passed through. The returned SelectedLanguage is what
            // InitializeTelemetry takes its culture from.
            Language = new Language(language, logger);
            Log?.Info("Language initialized");
            return Language.SelectedLanguage;
        }

        /// <summary>
        /// Returns true when the Lanvenex feature is off. Otherwise it passes the user email from
        /// PrinoTiaFacade, so it must run after CheckRegistration has composed that facade.
        /// </summary>
        protected virtual bool CheckLanvenexRegistration(AppInformation appInformation)
        {
            if (!AppInformation.Features.LanvenexRegistration)
            {
                return true;
            }

            bool result = LanvenexRegistration.CheckLanvenexRegistration(appInformation, PrinoTiaFacade.GetUserEmail(), Log);
            Log?.Info("CheckLanvenexRegistration called");
            return result;
        }

        protected virtual void InitializePriceService()
        {
            RemotePricingService.InitializeService(Log);
        }

        protected virtual void InitializeNotificationManager()
        {
            NotificationManager = new NotificationManager();
        }

        /// <summary>
        /// Missing ClientId or ClientSecret entries are passed on as null. Unlike the test paths,
        /// nothing here checks them before building the configuration.
        /// </summary>
        protected virtual CynoRiaConfiguration InitializeCynoRiaConfiguration()
        {
            AppInformation.AdditionalParameters.TryGetValue("ClientId", out var clientId);
            AppInformation.AdditionalParameters.TryGetValue("ClientSecret", out var clientSecret);
            
            return new CynoRiaConfiguration(AppInformation.AppId, AppInformation.AppName, clientId,
                clientSecret);
        }

        /// <summary>
        /// Null by default. The value is passed unchanged into PrinoTiaFacade.Compose for
        /// login-enabled apps.
        /// </summary>
        protected virtual HttpClient InitializeHttpClient()
        {
            return null;
        }
        
        protected virtual OnlineCheckConfiguration InitializeOnlineCheckConfiguration()
        {
            return null;
        }

        /// <summary>
        /// Exactly one registration type is chosen, in this priority: login or subscription, then
        /// license, then optional registration, then the facade's default composition.
        /// </summary>
        protected void InitializeRegistration(ICytaLin log, ILanguage language, AppInformation appInformation)
        {
            if (appInformation.Features.LoginEnabled)
            {
                var cynoRiaConfiguration = InitializeCynoRiaConfiguration() ?? throw new InvalidOperationException("CynoRia configuration must not be null when AppInformation.Features.LoginEnabled == true");
                
                PrinoTiaFacade.Compose(appInformation, log, language, PrinoTiaType.Subscription, 
                    "", cynoRiaConfiguration, InitializeOnlineCheckConfiguration(), InitializeHttpClient(), Settings);
            }
            else if (appInformation.Features.UseLicense)
            {
                PrinoTiaFacade.Compose(appInformation, log, language, PrinoTiaType.License);
            }
            else if (appInformation.Features.UseOptionalRegistration)
            {
                PrinoTiaFacade.Compose(appInformation, log, language, PrinoTiaType.Optional);
            }
            else
            {
                PrinoTiaFacade.Compose(appInformation, log, language);
            }
        }

        protected virtual async Task<bool> CheckRegistration(ICytaLin log, ILanguage language, AppInformation appInformation)
        {
            // Composition happens on every call, including the repeat run after
            // PostOpenWebsiteUrlAction, so the facade always starts from the current feature
            // flags.
            InitializeRegistration(log, language, appInformation);
            RegistrationStatus result = await PrinoTiaFacade.StartRegistration();
            // With login enabled, a pending light registration and an expired subscription (its
            // screen follows on the main window) still count as passed; otherwise only Ok does.
            return result == RegistrationStatus.Ok ||
                   AppInformation.Features.LoginEnabled && result is RegistrationStatus.LightRegistrationNeeded or RegistrationStatus.Expired;
        }

        #endregion Initializations

        #region TestModesHelpers

        #region Login

        /// <summary>
        /// These are async void: each shuts the app down once the test and its clean-up have run,
        /// or have failed. Their exceptions go to the dispatcher's handler.
        /// </summary>
        protected virtual async void OnTestLoginMode()
        {
            // Forces a subscription setup with light registration under the test company name,
            // before StartLoginTest composes the facade with these values.
            AppInformation.Features.LoginEnabled = true;
            AppInformation.Features.LiteRegistration = true;
            AppInformation.Purpose = Purpose.Subscription;
            AppInformation.CompanyName = "Obrotia-Test";

            try
            {
                await StartLoginTest();
                await ClearLoginAndRegistration();
            }
            finally
            {
                Shutdown();
            }
        }

        protected virtual async void OnTestLoginOnlyMode()
        {
            AppInformation.Features.LoginEnabled = true;
            // The only difference from OnTestLoginMode is that light registration is turned off.
            AppInformation.Features.LiteRegistration = false;
            AppInformation.Purpose = Purpose.Subscription;
            AppInformation.CompanyName = "Obrotia-Test";

            try
            {
                await StartLoginTest();
                await ClearLoginAndRegistration();
            }
            finally
            {
                Shutdown();
            }
        }

        /// <summary>
        /// The registration status is ignored. The test only drives the login and registration UI;
        /// the caller then logs out and removes the test data.
        /// </summary>
        private static async Task StartLoginTest()
        {
            AppInformation.AdditionalParameters.TryGetValue("ClientId", out var clientId);
            AppInformation.AdditionalParameters.TryGetValue("ClientSecret", out var clientSecret);

            Guard.ThrowIfNull(clientId, "ClientId");
            Guard.ThrowIfNull(clientSecret, "ClientSecret");

            CynoRiaConfiguration configuration = new CynoRiaConfiguration(AppInformation.AppId,
                AppInformation.AppName, clientId, clientSecret);

            PrinoTiaFacade.Compose(AppInformation, Log, Language, PrinoTiaType.Subscription, "",
                configuration, null, null, Settings);
            await PrinoTiaFacade.StartRegistration();
        }

        /// <summary>
        /// Logout comes first, then the test company's folder is deleted recursively, so the next
        /// test run starts without stored login data.
        /// </summary>
        private static async Task ClearLoginAndRegistration()
        {
            await CynoRiaFacade.StartLogoutAsync();
            string testDirectory = ApplicationPathHelper.GetCompanyLocalAppDataPath(AppInformation.CompanyName);

            if (Directory.Exists(testDirectory))
            {
                Directory.Delete(testDirectory, true);
            }
        }

        #endregion Login

        #region Registration

        /// <summary>
        /// Runs the full registration flow as a shareware app under the test company name and
        /// removes that company's folder afterwards. Shutdown in finally ends the process even when
        /// registration throws.
        /// </summary>
        protected virtual async void OnTestRegistrationMode()
        {
            AppInformation.Features.LiteRegistration = true;
            AppInformation.Purpose = Purpose.Shareware;
            AppInformation.CompanyName = "Obrotia-Test";

            try
            {
                PrinoTiaFacade.Compose(AppInformation, Log, Language, PrinoTiaType.Full);
                await PrinoTiaFacade.StartRegistration();

                string testDirectory = ApplicationPathHelper.GetCompanyLocalAppDataPath(AppInformation.CompanyName);

                if (Directory.Exists(testDirectory))
                {
                    Directory.Delete(testDirectory, true);
                }
            }
            finally
            {
                Shutdown();
            }
        }

        #endregion Registration

        #region Subscription
        
        /// <summary>
        /// LicenseExp and NextRenewal are both set to now plus expiresInDays. For example, -1 gives
        /// yesterday and 5 gives five days ahead; the optional previous data is passed on
        /// unchanged.
        /// </summary>
        private static SubscriptionScreenParameter GetTestSubscriptionScreenParameter(int expiresInDays, SubscriptionData previousSubscriptionData = null)
        {
            // MOCK

            var subscriptionData = new SubscriptionData
            {
                LicenseExp = DateTimeProvider.UtcNow.AddDays(expiresInDays),
                NextRenewal = DateTimeProvider.UtcNow.AddDays(expiresInDays)
            };

            var parameter = new SubscriptionScreenParameter(AppInformation, Language,
                subscriptionData, previousSubscriptionData);

            return parameter;
        }

        /// <summary>
        /// Leaves the field null for apps without login, when ApplicationType is None, or when
        /// there is no subscription data, so no subscription screen is prepared.
        /// </summary>
        private void PrepareSubscriptionScreenParameter()
        {
            if (AppInformation.Features.LoginEnabled && PrinoTiaFacade.ApplicationType != ApplicationType.None)
            {
                if (CynoRiaFacade.GetSubscriptionData() != null)
                {
                    _subscriptionScreenParameter = GetSubscriptionScreenParameter();
                }
            }
        }

        /// <summary>
        /// Logs out, forces the registration window for the next check and switches to explicit
        /// shutdown, so closing the main window does not end the process. If the close is approved,
        /// the whole sequence from the registration check to a new main window runs again.
        /// </summary>
        protected virtual async Task PostOpenWebsiteUrlAction()
        {
            Log?.Info("Post open website url action executed");
            CynoRiaFacade.StartLogoutAsync();
            PrinoTiaFacade.ForceShowRegistrationWindow();
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            bool closed = await TryCloseMainWindowAsync();

            if (closed)
            {
                await StartRegistrationAndApplication();
            }
        }
        
        #endregion Subscription

        #endregion TestModesHelpers

        #region BugReporter

        /// <summary>
        /// Throws and catches a real exception, so HandleException gets an exception with a stack
        /// trace, just as an unhandled error would.
        /// </summary>
        protected virtual void OnBugReporterMode()
        {
            try
            {
                throw new ApplicationException("This is a bug reporter test!");
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Flushes the log before the report is built, so the buffered items include the error just
        /// logged. Any failure while building the title, for example a null Language, leaves the
        /// title null instead of stopping the report.
        /// </summary>
        protected virtual async void HandleException(Exception ex)
        {
            Log?.Error($"UNHANDLED EXCEPTION: {ex}");
            await Log?.Flush();

            string title;
            try
            {
                title = AppInformation.Title + " - " + Language.GetTranslation("AbBugReporter.WindowTitle");
            }
            catch
            {
                title = null;
            }

            // The report bundles AppInformation, the exception, buffered log items, the user's
            // email and id from PrinoTiaFacade, and the language name, which may be null.
            var report = AbBugReporter.BugReporter.CreateBugReport(AppInformation, ex, Log?.FetchBufferedLogItems(),
                PrinoTiaFacade.GetUserEmail(), PrinoTiaFacade.GetUserId(),
                Language?.SelectedLanguage?.LanguageName);

            await AbBugReporter.BugReporter.ShowBugReporterPopup(report, Log, true, true, false, true, false, title);
        }

        #endregion BugReporter

        #region MethodsCalledInAbstractApplication

        /// <summary>
        /// Calls CreateAppInformation again instead of returning the static AppInformation. The
        /// result therefore contains only what that factory produces, not values changed during
        /// startup such as DebugMode or test overrides.
        /// </summary>
        public AppInformation GetAppInformation()
        {
            return CreateAppInformation();
        }

        #endregion MethodsCalledInAbstractApplication

        #region AbstractMethods

        /// <summary>
        /// CreateAppInformation runs first in Startup, and an exception there ends the process
        /// through FailFast. CreateMainWindow must return a window or ShowMainWindow throws.
        /// AppInitialization runs while the splash is shown, before the main window exists.
        /// </summary>
        protected abstract AppInformation CreateAppInformation();
        protected abstract Window CreateMainWindow();
        protected abstract void AppInitialization();

        #endregion

        #region ControlledFolderAccess
        
        /// <summary>
        /// Off by default. Even when a subclass enables it, access is granted only during an
        /// install run, from EvaluateCommandLineParameters.
        /// </summary>
        protected virtual bool IsAccessToControlledFolderEnabled => false;

        protected virtual void ProvideAccessToControlledFolder()
        {
            // Runs only on Windows 11 or later: the condition excludes every version that compares
            // lower than Win11. A failure is logged and the install continues.
            if (IsAccessToControlledFolderEnabled && !(WindowsVersionHelper.Version < WindowsVersion.Win11))
            {
                try
                {
                    var executables = ListExecutableForControlledFolderAccess();
                    if (executables != null && executables.Count > 0)
                    {
                        IControlledAccessService controlledAccessService = new RegistryService(Log);
                        controlledAccessService.AllowAccessToControlledFolders(executables);
                        Log?.Info("Access to controlled folder performed");
                    }
                    else
                    {
                        Log?.Info("Skipping access to controlled folder: No executables provided");
                    }
                }
                catch (Exception ex)
                {
                    Log?.Error("Error while allowing access to controlled folder", ex);
                }
            }
        }

        /// <summary>
        /// By default only the running executable's own path is listed, taken from the current
        /// process's main module.
        /// </summary>
        protected virtual IList<string> ListExecutableForControlledFolderAccess()
        {
            var paths = new List<string>();
            paths.Add(Path.Combine(Process.GetCurrentProcess().MainModule.FileName)); // Current executable
            
            return paths;
        }
        
        #endregion ControlledFolderAccess
    }
}
