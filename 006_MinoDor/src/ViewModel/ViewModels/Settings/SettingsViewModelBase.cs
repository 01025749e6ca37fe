/*
 * Runs the settings screen's actions: update checks and downloads, language switching, support and
 * legal links, screen recording, diagnostics collection, and settings export and import. Each
 * command is built on first access and then reused. Its work ends by setting a bound status
 * property such as UpdateDownloadText, CollectSystemInformationInfo or SettingsExportImportInfo.
 * Language changes flow from LanguageViewModel through a PropertyChanged handler into Settings and
 * refresh the cached download progress format. Import checks, backs up, extracts and filters an
 * archive into a staging folder. It then sets ReplaceSettingsOnRestart, so the change takes effect
 * after a restart. Subclasses can widen or narrow which archive versions are accepted and which
 * extracted entries are kept.
 */
using AlbeLix;
using AlbeLix.Commands;
using AlbeLix.Extensions;
using AlbeLix.Extensions.System;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using MinoDor.Model.Enums;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbGui.Controls.Dialogs.AbMessageBox.Enums;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.ViewModels;
using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Helpers;
using AbUpdate.Model.Interfaces;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MinoDor.ViewModel.ViewModels.Settings
{
    /// <summary>
    /// Base view model for the settings screen. It drives the update check and download, language
    /// switching, support links, the screen recorder, diagnostics collection and settings export
    /// and import.
    /// </summary>
    public abstract class SettingsViewModelBase : BaseViewModel
    {
        #region CytaLin

        /// <summary>
        /// Persisted settings that the update toggle, the language handler and the import flag
        /// write to. In design mode it is a fresh BaseSettings instead of the injected instance.
        /// </summary>
        protected readonly ISettings Settings;
        /// <summary>
        /// Stays null in design mode, so every use goes through the null-conditional operator.
        /// </summary>
        protected readonly CytaLin.Commons.Interfaces.ICytaLin Logger;
        protected readonly ILanguage _language;
        /// <summary>
        /// May be replaced in the constructor by the application-wide configuration.
        /// SettingsExportImportVisibility, export, backup and import filtering all read this field.
        /// </summary>
        protected readonly Model.SettingsExportImportConfiguration _settingsExportImportConfiguration;

        #endregion

        #region Commands

        private RelayCommand _openTranslatorCommand;
        private RelayCommand _collectSystemInformationCommand;
        private RelayCommand _contactSupportCommand;
        private RelayCommand _privacyPolicyCommand;
        private RelayCommand _termsOfServiceCommand;
        private RelayCommand _uninstallInformationCommand;
        private RelayCommand _openUpdateUriCommand;
        private RelayCommand _startProblemStepsRecorderCommand;
        private RelayCommand _exportSettingsCommand;
        private RelayCommand _importSettingsCommand;
        #endregion

        #region Properties
        public AppInformation AppInformation { get; }

        #region Update

        /// <summary>
        /// Built on the first update search and reused by every later search, so its endpoint and
        /// download folder are fixed from the AppInformation seen at that time.
        /// </summary>
        private IAbUpdateManager _abUpdateManager;
        /// <summary>
        /// Set only when a check reports an update that is not Innosetup. Cleared at the start of
        /// each search, so OpenUpdateUriCommand does nothing until such a result arrives.
        /// </summary>
        private Uri _manualUpdateUri = null;
        private bool _updateIsAvailable;
        public bool UpdateIsAvailable
        {
            get => _updateIsAvailable;
            set => SetProperty(ref _updateIsAvailable, value);
        }

        /// <summary>
        /// Selects the linked manual-update text in FormattedUpdateDownloadText. Its setter does
        /// not notify that property, so callers set this flag before changing UpdateDownloadText.
        /// </summary>
        private bool _redirectUpdateIsAvailable;
        public bool RedirectUpdateIsAvailable
        {
            get => _redirectUpdateIsAvailable;
            set => SetProperty(ref _redirectUpdateIsAvailable, value);
        }

        /// <summary>
        /// With a positive Year the text is the year followed by the version string in parentheses.
        /// A year of zero or less gives the version string alone.
        /// </summary>
        public string Version
        {
            get
            {
                if (AppInformation.Year > 0)
                    return $"{AppInformation.Year} ({AppInformation.VersionString})";
                else
                    return AppInformation.VersionString;
            }
        }

        public string TorteTroVersion => TorteTroInfo.VersionFormatted;

        public string CompanyName => AppInformation.CompanyName;

        /// <summary>
        /// Status line of the update area. It is written from the update check's continuation and
        /// the download progress callback, not only from the UI thread.
        /// </summary>
        private string _updateDownloadText;
        public string UpdateDownloadText
        {
            get => _updateDownloadText;
            set
            {
                // FormattedUpdateDownloadText is derived from this value, so its change is raised
                // only when SetProperty returns true.
                if (SetProperty(ref _updateDownloadText, value))
                {
                    InvokePropertyChanged(nameof(FormattedUpdateDownloadText));
                }
            }
        }

        /// <summary>
        /// While a manual redirect is pending, this shows the linked resource text and ignores
        /// UpdateDownloadText. A missing resource yields null through the as cast.
        /// </summary>
        public string FormattedUpdateDownloadText
        {
            get
            {
                if (RedirectUpdateIsAvailable)
                {
                    return Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.ManualUpdateAvailableWithLink") as string;
                }
                else
                    return UpdateDownloadText;
            }
        }

        #endregion

        public LanguageViewModel LanguageViewModel { get; }


        public string BuildNumber => AppInformation.BuildNumber;

        /// <summary>
        /// Collapsed removes the row from layout when the build number is null or empty.
        /// </summary>
        public Visibility BuildNumberVisibility => string.IsNullOrEmpty(BuildNumber) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Checks the disk on every read and raises no change notification, so it reflects the file
        /// only when the binding reads it. Hidden keeps the link's space in the layout.
        /// </summary>
        public Visibility TranslatorLinkVisibility => File.Exists(ApplicationPathHelper.GetTranslatorPath()) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Depends on the field after the constructor's fallback, so it is collapsed only when
        /// neither the parameter nor the application provides a configuration.
        /// </summary>
        public Visibility SettingsExportImportVisibility => _settingsExportImportConfiguration != null ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Created only when the login feature is enabled; otherwise it stays null.
        /// </summary>
        public SubscriptionDataViewModel SubscriptionDataViewModel { get; }

        /// <summary>
        /// Reads false when Settings is null.
        /// </summary>
        public bool IsAutomaticUpdateEnabled
        {
            get => Settings?.IsAutomaticUpdateEnabled ?? false;
            set
            {
                // Saves only on an actual change, avoiding a disk write when a binding pushes back
                // the same value.
                if (value != Settings.IsAutomaticUpdateEnabled)
                {
                    Settings.IsAutomaticUpdateEnabled = value;
                    SaveSettings();
                }

                // Raised even when the value did not change, so a binding that pushed a rejected
                // value re-reads the stored one.
                InvokePropertyChanged(nameof(IsAutomaticUpdateEnabled));
            }
        }

        /// <summary>
        /// Extra log paths that subclasses add, passed into the system information archive.
        /// </summary>
        protected List<string> AdditionalLogFiles = new List<string>();

        private string _collectSystemInformationInfo;
        public string CollectSystemInformationInfo
        {
            get => _collectSystemInformationInfo;
            set => SetProperty(ref _collectSystemInformationInfo, value);
        }

        private string _settingsExportImportInfo;
        public string SettingsExportImportInfo
        {
            get => _settingsExportImportInfo;
            set => SetProperty(ref _settingsExportImportInfo, value);
        }

        /// <summary>
        /// Passed to the contact URL builder. It stays null in design mode.
        /// </summary>
        protected string UserEmail;
        #endregion

        #region Commands
        /// <summary>
        /// Guards the diagnostics command. It is set just before the collection continuation is
        /// attached and cleared on the UI thread when that chain ends.
        /// </summary>
        private bool _collectSystemInformationOngoing = false;

        public ICommand CollectSystemInformationCommand
        {
            get
            {
                if (_collectSystemInformationCommand == null)
                {
                    // The CanExecute delegate ties the button to the ongoing flag. The button
                    // re-enables only after CommandManager.InvalidateRequerySuggested runs at the
                    // end of collection.
                    _collectSystemInformationCommand = new RelayCommand(CollectSystemInformation, CanCollectSystemInformation);
                }

                return _collectSystemInformationCommand;
            }
        }

        public ICommand ContactSupportCommand
        {
            get
            {
                if (_contactSupportCommand == null)
                    _contactSupportCommand = new RelayCommand(OpenContactWebsite);

                return _contactSupportCommand;
            }
        }

        public ICommand PrivacyPolicyCommand
        {
            get
            {
                if (_privacyPolicyCommand == null)
                    _privacyPolicyCommand = new RelayCommand(OpenPrivacyPolicyWebsite);

                return _privacyPolicyCommand;
            }
        }

        public ICommand TermsOfServiceCommand
        {
            get
            {
                if (_termsOfServiceCommand == null)
                    _termsOfServiceCommand = new RelayCommand(OpenTermsOfServiceWebsite);

                return _termsOfServiceCommand;
            }
        }

        public ICommand UninstallInformationCommand
        {
            get
            {
                if (_uninstallInformationCommand == null)
                    _uninstallInformationCommand = new RelayCommand(OpenUninstallInformationWebsite);

                return _uninstallInformationCommand;
            }
        }

        public ICommand StartProblemStepsRecorderCommand
        {
            get
            {
                if (_startProblemStepsRecorderCommand == null)
                {
                    _startProblemStepsRecorderCommand = new RelayCommand(StartProblemStepsRecorder);
                }

                return _startProblemStepsRecorderCommand;
            }
        }

        public ICommand ExportSettingsCommand
        {
            get
            {
                if (_exportSettingsCommand == null)
                {
                    // The command does not wait for the returned task. ExportSettings catches
                    // every exception itself, so failures end as status text rather than escaping
                    // the command.
                    _exportSettingsCommand = new RelayCommand(async (x) => await ExportSettings());
                }

                return _exportSettingsCommand;
            }
        }

        public ICommand ImportSettingsCommand
        {
            get
            {
                if (_importSettingsCommand == null)
                {
                    _importSettingsCommand = new RelayCommand(async (x) => await ImportSettings());
                }

                return _importSettingsCommand;
            }
        }

        /// <summary>
        /// Launches the external translator when its executable exists. It passes the current
        /// language file, else the language folder, else no path. The optional title argument is
        /// appended in each case.
        /// </summary>
        public ICommand OpenTranslatorCommand
        {
            get
            {
                if (_openTranslatorCommand == null)
                {
                    _openTranslatorCommand = new RelayCommand((o) =>
                    {
                        string path = ApplicationPathHelper.GetTranslatorPath();

                        if (File.Exists(path))
                        {
                            // Stays empty when there is no title. Otherwise it starts with a
                            // space, so it can be appended directly after a quoted path. For a
                            // title T it becomes a space, then -title=, then T in quotes.
                            string titleString = "";

                            if (!string.IsNullOrEmpty(AppInformation.Title))
                                titleString = " -title=\"" + AppInformation.Title + "\"";

                            // The current language file wins when its path is set and the file
                            // exists. Quoting keeps paths with spaces as a single argument.
                            if (!string.IsNullOrEmpty(LanguageViewModel.CurrentLanguage.FilePath) &&
                                File.Exists(LanguageViewModel.CurrentLanguage.FilePath))
                                System.Diagnostics.Process.Start(ApplicationPathHelper.GetTranslatorPath(), "\"" + LanguageViewModel.CurrentLanguage.FilePath + "\"" + titleString);
                            else if (!string.IsNullOrEmpty(ApplicationPathHelper.GetLanguageFolderPath()) &&
                                     Directory.Exists(ApplicationPathHelper.GetLanguageFolderPath()))
                            {
                                // Fallback when the language file is missing: the translator opens
                                // the whole language folder.
                                string folder = ApplicationPathHelper.GetLanguageFolderPath();
                                System.Diagnostics.Process.Start(ApplicationPathHelper.GetTranslatorPath(), "\"" + folder + "\"" + titleString);
                            }
                            else
                            {
                                // Neither path is available, so only the title argument, possibly
                                // empty, is passed.
                                System.Diagnostics.Process.Start(ApplicationPathHelper.GetTranslatorPath(), titleString);
                            }
                        }
                    });
                }

                return _openTranslatorCommand;
            }
        }

        public ICommand OpenUpdateUriCommand
        {
            get
            {
                if (_openUpdateUriCommand == null)
                {
                    _openUpdateUriCommand = new RelayCommand((o) =>
                    {
                        // Stays a no-op until a check has found a non-Innosetup update and stored
                        // its URI.
                        if (_manualUpdateUri != null)
                            InternetHelper.OpenUrl(_manualUpdateUri.ToString());
                    });
                }

                return _openUpdateUriCommand;
            }
        }

        private ICommand _searchForUpdateCommand;
        /// <summary>
        /// Each run resets the redirect and availability state and shows a checking text. It then
        /// branches on the check result into an automatic download, a manual redirect, or the
        /// already-newest text.
        /// </summary>
        public ICommand SearchForUpdateCommand
        {
            get
            {
                if (_searchForUpdateCommand == null)
                {
                    _searchForUpdateCommand = new RelayCommand((o) =>
                        {
                            // Always false here, so both the check and the download use the
                            // non-debug channel.
                            bool isDebug = false;
                            // Clears results from an earlier search so a stale URI or flag is not
                            // shown during the new check.
                            _manualUpdateUri = null;
                            RedirectUpdateIsAvailable = false;
                            UpdateIsAvailable = false;

                            // Created lazily so the endpoint is built only when the user actually
                            // searches.
                            if (_abUpdateManager == null)
                            {
                                _abUpdateManager = new AbUpdateManager(Logger,
                                        new RemoteUpdateService(Logger,
                                            new RemoteUpdateEndpoint(AppInformation, Logger, AbUpdateFacade.RemoteUpdateHost, AbUpdateFacade.UpdateToken),
                                            AbUpdateFacade.GetDownloadDirectory(AppInformation, Logger)));
                            }

                            // Setting the text after RedirectUpdateIsAvailable was cleared makes
                            // FormattedUpdateDownloadText switch back from the redirect link.
                            UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.CheckingForUpdate") as string;

                            // The continuation has no scheduler, so the properties below are set
                            // from a background thread. A failed check shows the error text.
                            _abUpdateManager.CheckForUpdateAsync(AppInformation, LanguageViewModel.CurrentLanguage.CultureInfo, isDebug).ContinueWith(result =>
                            {
                                // On a faulted check, UpdateIsAvailable keeps the false set at the
                                // start. Reading Result here would rethrow, so the method returns
                                // early.
                                if (result.IsFaulted)
                                {
                                    Logger?.Error("Error while checking for update", result.Exception);
                                    UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.Error") as string;
                                    return;
                                }

                                // Result is read only after the faulted branch has returned.
                                UpdateIsAvailable = result.Result.IsUpdateAvailable;

                                if (UpdateIsAvailable)
                                {
                                    UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.UpdateFound") as string;

                                    // Only Innosetup updates are downloaded and installed in
                                    // place. Every other update type becomes a manual link.
                                    if (result.Result.UpdateType == UpdateType.Innosetup)
                                    {
                                        _abUpdateManager.RetrieveUpdateAsync(
                                            AppInformation,
                                            LanguageViewModel.CurrentLanguage.CultureInfo,
                                            isDebug,
                                            e =>
                                            {
                                                // Progress callback of the download. Only errors,
                                                // byte progress and the two installation states show
                                                // text; every intermediate state clears the line.
                                                switch (e.UpdateDownloadState)
                                                {
                                                    case UpdateDownloadState.Error:
                                                        UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.Error") as string;
                                                        break;
                                                    case UpdateDownloadState.WaitingAfterUpdateRequest:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.WaitingForResponse:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.Initalized:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.StartingDownload:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.DownloadInProgress:
                                                        // The cached format string receives the downloaded
                                                        // size as argument 0 and the total size as argument
                                                        // 1, both wrapped by ByteSize. It was read in the
                                                        // constructor or after the last language change.
                                                        UpdateDownloadText = String.Format(_updateDownloadProgressText, ByteSize.FromBytes(e.DownloadProgress), ByteSize.FromBytes(e.DownloadSize));
                                                        break;
                                                    case UpdateDownloadState.DownloadCanceled:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.DownloadFinished:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.ExtractionStarted:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.ExtractionFinished:
                                                        UpdateDownloadText = string.Empty;
                                                        break;
                                                    case UpdateDownloadState.InstallationStarted:
                                                        UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.FinishingUpdate") as string;
                                                        break;
                                                    case UpdateDownloadState.InstallationFinished:
                                                        UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.UpdateFinished") as string;
                                                        break;
                                                    // Any state not listed above is treated as an error.
                                                    default:
                                                        UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.Error") as string;
                                                        break;
                                                }
                                            });
                                    }
                                    else
                                    {
                                        // The flag is set before the URI and the text, so the
                                        // later UpdateDownloadText notification makes
                                        // FormattedUpdateDownloadText pick the linked resource.
                                        RedirectUpdateIsAvailable = true;
                                        _manualUpdateUri = result.Result.UpdateUri;
                                        UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.ManualUpdateAvailable") as string;
                                    }
                                }
                                else
                                {
                                    // Reached when the check succeeds but reports no update.
                                    UpdateDownloadText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.AlreadyNewestVersion") as string;
                                }
                            });
                        }
                    );
                }

                return _searchForUpdateCommand;
            }
        }
        #endregion

        /// <summary>
        /// The configuration parameter may be null. It then falls back to the application-wide
        /// configuration, except in design mode, where most dependencies are not assigned.
        /// </summary>
        protected SettingsViewModelBase(AppInformation appInformation,
            ISettings settings, CytaLin.Commons.Interfaces.ICytaLin logger,
            Language language, string userEmail, Model.SettingsExportImportConfiguration configuration = null)
        {
            // These assignments raise change notifications before any binding exists and set the
            // update area to its idle state.
            UpdateIsAvailable = false;
            RedirectUpdateIsAvailable = false;
            _manualUpdateUri = null;

            _language = language;
            _settingsExportImportConfiguration = configuration;

            // This reads the parameter before the design-time branch, so appInformation must be
            // non-null even in the designer.
            if (appInformation.Features.LoginEnabled)
            {
                SubscriptionDataViewModel = new SubscriptionDataViewModel(logger, language, appInformation);
            }

            // In the designer, placeholder settings and app information are used. Logger,
            // UserEmail and LanguageViewModel remain null, and the language handler is not
            // attached.
            if (DebugHelper.IsDesignTime())
            {
                Settings = new BaseSettings();
                AppInformation = new AppInformation()
                {
                    Version = 100,
                    CompanyName = "Awesome"
                };
            }
            else
            {
                Settings = settings;

                AppInformation = appInformation;
                Logger = logger;
                UserEmail = userEmail;

                // Without a language, LanguageViewModel stays null and language changes are never
                // saved.
                if (language != null)
                {
                    LanguageViewModel = new LanguageViewModel(Logger, language);
                    LanguageViewModel.PropertyChanged += _languageViewModel_PropertyChanged;
                }

                // Ensures export and import use the application's configuration when the caller
                // gave none.
                if (_settingsExportImportConfiguration == null)
                {
                    _settingsExportImportConfiguration = AbstractApplication.SettingsExportImportConfiguration;
                }

                // Caches the download progress format once, so the first download can show byte
                // progress.
                UpdateProgressString();
            }
        }

        /// <summary>
        /// Only ArgumentException from Save is caught and logged. Any other exception reaches the
        /// caller. A null Settings skips saving.
        /// </summary>
        protected void SaveSettings()
        {
            try
            {
                Settings?.Save();
            }
            catch (ArgumentException ex)
            {
                Logger?.Error(ex);
            }
        }

        /// <summary>
        /// All accepts every version. Otherwise the flags are tested in the order SameMajor, Newer,
        /// Older, ExactSame, and the first flag that is set decides the result. A value with
        /// several flags therefore behaves like its earliest one in this order. SameMajor compares
        /// the whole-number parts, so 2.4 and 2.6 match while 1.6 and 2.0 do not.
        /// </summary>
        protected virtual bool CheckVersionCompatiblity(Model.Enums.VersionCompatibility versionCompatibility, double settingsVersion, double currentAppVersion)
        {
            // OPTION 5: All, tested first because it contains SameMajor
            if (versionCompatibility.HasFlag(Model.Enums.VersionCompatibility.All))
            {
                return true;
            }
            // OPTION 1: Major
            else if (versionCompatibility.HasFlag(Model.Enums.VersionCompatibility.SameMajor))
            {
                return Math.Truncate(settingsVersion) == Math.Truncate(currentAppVersion);
            }
            // OPTION 2: Newer
            else if (versionCompatibility.HasFlag(Model.Enums.VersionCompatibility.Newer))
            {
                // Accepts settings from the same or a newer version. For example, 2.1 against 2.0
                // passes and 1.9 fails.
                return settingsVersion >= currentAppVersion;
            }
            // OPTION 3: Older
            else if (versionCompatibility.HasFlag(Model.Enums.VersionCompatibility.Older))
            {
                // Accepts settings from the same or an older version. For example, 1.9 against 2.0
                // passes and 2.1 fails.
                return settingsVersion <= currentAppVersion;
            }
            // OPTION 4: ExactSame
            else if (versionCompatibility.HasFlag(Model.Enums.VersionCompatibility.ExactSame))
            {
                // Exact equality of the two double values, so 2.0 matches only 2.0.
                return settingsVersion == currentAppVersion;
            }
            else
            {
                // When no branch matches, the archive's version is rejected.
                return false;
            }
        }

        /// <summary>
        /// Stages the extracted import for the restart: only the files and folders that the
        /// configuration exports stay in the import folder, which AbstractApplication copies over
        /// the settings on the next start.
        /// </summary>
        protected virtual void ProcessSettingsImportData(Model.SettingsExportImportConfiguration configuration, string importedSettingsFolder)
        {
            // Only top-level files are checked, by bare file name. A null file list removes every
            // top-level file.
            foreach (var file in Directory.GetFiles(importedSettingsFolder))
            {
                // A file stays only if its name appears in configuration.Files.
                if (configuration.Files == null || !configuration.Files.Contains(Path.GetFileName(file)))
                    File.Delete(file);
            }

            // Only top-level folders are checked. A null folder map removes every folder,
            // including its contents.
            foreach (var folder in Directory.GetDirectories(importedSettingsFolder))
            {
                var name = Path.GetFileName(folder);
                // A folder stays when any key's first path segment equals its name. For example, a
                // key Profiles followed by a separator and Default keeps the whole Profiles
                // folder.
                if (configuration.Folders == null || !configuration.Folders.Keys.Any(key => key.Split(Path.DirectorySeparatorChar)[0] == name))
                    Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Disables the diagnostics command while a collection is running, so a second click cannot
        /// start another archive over the same file.
        /// </summary>
        private bool CanCollectSystemInformation(object o)
        {
            return !_collectSystemInformationOngoing;
        }

        /// <summary>
        /// Persists a language choice made in LanguageViewModel and refreshes the cached progress
        /// format for the new language.
        /// </summary>
        private void _languageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to CurrentLanguage, and only when its name differs from the stored one,
            // so reselecting the same language does not save again.
            if (e.PropertyName.Equals(nameof(LanguageViewModel.CurrentLanguage)) && LanguageViewModel.CurrentLanguage?.LanguageName != Settings.Language)
            {
                Settings.Language = LanguageViewModel.CurrentLanguage?.LanguageName;
                SaveSettings();
                UpdateProgressString();
            }
        }

        private string _updateDownloadProgressText;
        private void UpdateProgressString()
        {
            // Re-read on each call, so a download started after a language change uses the string
            // found at that time. A missing resource leaves null.
            _updateDownloadProgressText = Application.Current.TryFindResource("MinoDor.UpdateSettings.UpdateCheck.DownloadProgress") as string;
        }

        /// <summary>
        /// Starts a screen-capture tool for support. Newer Windows 11 builds use the snipping tool
        /// and all other systems use psr.exe.
        /// </summary>
        private void StartProblemStepsRecorder(object obj)
        {
            try
            {
                // The update version string must parse into Windows11Version and be at least 23H2.
                // A failed parse or an older build falls to psr.exe.
                if (WindowsVersionHelper.Version >= WindowsVersion.Win11 && Enum.TryParse(WindowsVersionHelper.UpdateVersion, out Windows11Version minorVersion) && minorVersion >= Windows11Version.Win11_23H2)
                {
                    // The /clip argument is passed on the command line to the snipping tool.
                    System.Diagnostics.Process.Start("snippingtool.exe", "/clip");
                }
                else
                {
                    System.Diagnostics.Process.Start("psr.exe");
                }
            }
            catch (Exception ex)
            {
                Logger?.Error("Error while starting Problem steps recorder", ex);
                System.Diagnostics.Process.Start("psr.exe"); // In case the error was caused due to missing right for snippingtool
            }
        }


        /// <summary>
        /// The URL comes from the tech-support dialog entry, built with the app information and the
        /// user's email.
        /// </summary>
        private void OpenContactWebsite(object o)
        {
            string url = ApplicationContactHelper.GetContactUrl(ApplicationContactHelper.Dialog.TechSupport, AppInformation, UserEmail);

            InternetHelper.OpenUrl(url);
        }

        private void OpenPrivacyPolicyWebsite(object o)
        {
            // IsGermanSelected picks the German page; any other language gets the English one.
            string url = _language.IsGermanSelected ? "https://www.vendor.example/de/datenschutz" : "https://www.vendor.example/en/privacy";

            InternetHelper.OpenUrl(url);
        }

        private void OpenTermsOfServiceWebsite(object o)
        {
            // Same language choice as the privacy link: German page or English page.
            string url = _language.IsGermanSelected ? "https://www.vendor.example/de/agb" : "https://www.vendor.example/en/terms";

            InternetHelper.OpenUrl(url);
        }

        private void OpenUninstallInformationWebsite(object o)
        {
            // Same language choice as the other support links: German page or English page.
            string url = _language.IsGermanSelected ?
                "https://support.vendor.example/allgemein/wie-kann-ich-produkte-deinstallieren/" :
                "https://support.vendor.example/en/general/how-do-i-uninstall-products/";

            InternetHelper.OpenUrl(url);
        }

        /// <summary>
        /// Writes a diagnostics archive to the user's desktop without blocking the UI, shows
        /// progress and result text, and clears the message after a delay. The command is
        /// re-enabled on the UI thread.
        /// </summary>
        private void CollectSystemInformation(object o)
        {
            Logger?.Info("Start collecting SystemInformation");
            // The archive always has the same name, so each run overwrites the earlier archive on
            // the desktop.
            string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "SystemInformation.zip");
            // May rewrite the path to the logged-in user's desktop. When it reports no change, the
            // path is logged as a warning.
            bool adjustedPath = UserHelper.UpdatePathWithLoggedInUser(Logger, ref filePath);

            if (!adjustedPath)
            {
                Logger?.Warn($"SystemInformation.zip will be saved at: {filePath}");
            }

            // Started before the status text and the ongoing flag are set. AdditionalLogFiles is
            // passed in as it stands at this moment.
            Task<bool> exportTask = Helpers.SystemInfoHelper.WriteSysInfoToFile(filePath, AppInformation, Logger, AdditionalLogFiles);
            CollectSystemInformationInfo = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollection") as string + " ..."; // Replaces any expired info while collecting

            // trying to get SystemInformations
            _collectSystemInformationOngoing = true;
            // This continuation has no scheduler, so it runs on a thread-pool thread. A faulted
            // task takes the error branch.
            exportTask.ContinueWith((task1) =>
            {
                // Success requires a non-faulted task whose result is true. A false result without
                // an exception also takes the error branch.
                if (!task1.IsFaulted && task1.Result)
                {
                    string successInfo = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionSucces") as string;
                    // The success text receives the archive's file name as argument 0. A missing
                    // resource clears the status line.
                    if (!string.IsNullOrEmpty(successInfo))
                        CollectSystemInformationInfo = string.Format(successInfo, "SystemInformation.zip");
                    else
                        CollectSystemInformationInfo = null;



                }
                else
                {
                    // The aggregate is unwrapped so each inner exception is logged separately.
                    if (task1.Exception != null)
                    {
                        // Each exception is logged on its own, so none is hidden inside the
                        // aggregate.
                        foreach (Exception ex in task1.Exception.GetInnerExceptions())
                        {
                            Logger?.Error("Error while exporting SystemInformation:", ex);
                        }
                    }

                    // Try to delete file if collection of information failed
                    try
                    {
                        // Removes a partial archive so a broken file is not left on the desktop.
                        // Deletion errors are ignored because the error text is shown anyway.
                        if (File.Exists(filePath))
                            File.Delete(filePath);
                    }
                    catch (Exception) { }

                    // A missing error resource clears the status line instead of showing a blank
                    // format.
                    string errorInfo = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionError") as string;
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        // The error text points to the app's local data folder, formatted in as
                        // argument 0, but only when that folder exists and holds a .log or .json
                        // file.
                        string fullPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation);
                        // An empty, missing or log-free folder leads to the fatal-error text
                        // instead.
                        if (!string.IsNullOrEmpty(fullPath) && Directory.Exists(fullPath) &&
                            (Directory.GetFiles(fullPath, "*.log").Length > 0 || Directory.GetFiles(fullPath, "*.json").Length > 0))
                            CollectSystemInformationInfo = string.Format(errorInfo, fullPath);
                        else
                            CollectSystemInformationInfo = Application.Current.TryFindResource("MinoDor.SupportSettings.SystemInfoCollectionFatalError") as string;
                    }
                    else
                        CollectSystemInformationInfo = null;

                }

                // reset CollectSystemInformationInfo text after some time
                Task.Factory.StartNew(() =>
                {
                    // Captures the message shown right now, so the later check can tell whether
                    // another message replaced it.
                    string s = CollectSystemInformationInfo;
                    // Blocks a pool thread for 20 seconds, that is 20 times 1000 milliseconds,
                    // before the reset is attempted.
                    System.Threading.Thread.Sleep(20 * 1000);
                    // Clears only if the text is unchanged, so a newer message from a later run
                    // stays visible.
                    if (CollectSystemInformationInfo == s)
                        CollectSystemInformationInfo = null;
                });

            }).LogExceptions(Logger).ContinueWith(a =>
            {
                // This final continuation runs on the synchronization context captured when
                // CollectSystemInformation was called, which is the UI thread when the command
                // invokes it. It runs whether the earlier steps succeeded or not.
                _collectSystemInformationOngoing = false;
                // Forces WPF to re-query CanExecute so the diagnostics button becomes enabled
                // again.
                CommandManager.InvalidateRequerySuggested();
            }, TaskScheduler.FromCurrentSynchronizationContext()); // Needs to be executed in MainThread

        }


        /// <summary>
        /// Exporting settings as zip file to Desktop that includes register and registry
        /// </summary>
        private async Task ExportSettings()
        {
            try
            {
                Logger?.Info($"<CMD> Exporting settings");

                // Named after the app, so an app named A produces A_Settings.zip on the desktop. A
                // later export overwrites the earlier one.
                string exportZipFileName = $"{AppInformation.AppName}_Settings.zip";
                string exportZipFileFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), exportZipFileName);
                // The return value is ignored here, so no warning is logged when the path stays on
                // the current desktop.
                UserHelper.UpdatePathWithLoggedInUser(Logger, ref exportZipFileFile);

                Logger?.Info($"Settings export will be saved at: {exportZipFileFile}");

                // Packs what the current configuration lists. The same helper builds the
                // pre-import backup.
                bool exportSuccess = await Helpers.SettingsExportImportHelper.CreateZip(Logger, AppInformation, _settingsExportImportConfiguration, exportZipFileFile);

                // A false result and a thrown exception both end in the same export error text.
                if (exportSuccess)
                {
                    SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Export.Finish");
                    Logger?.Info("Exporting settings finished");
                }
                else
                {
                    SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Export.Error");
                }
            }
            catch (Exception ex)
            {
                // The translated error text itself is written into the log message.
                SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Export.Error");
                Logger?.Error($"Error while exporting settings: {SettingsExportImportInfo}", ex);
            }
        }

        /// <summary>
        /// Lets the user pick an exported archive and validates it. It backs up the current
        /// settings, then stages the filtered contents for replacement on the next start. Each
        /// failure stops the import before later steps run.
        /// </summary>
        private async Task ImportSettings()
        {
            try
            {
                Logger?.Info($"<CMD> Importing settings");


                // Only one zip file can be chosen, starting on the logged-in user's desktop.
                OpenFileDialog dialog = new OpenFileDialog();

                string appFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // Points the dialog at the logged-in user's desktop, the same place ExportSettings
                // writes to.
                UserHelper.UpdatePathWithLoggedInUser(Logger, ref appFolder);
                dialog.InitialDirectory = appFolder;

                dialog.Multiselect = false;
                dialog.Filter = "ZIP Files (*.zip)|*.zip";

                // Show open file dialog box
                if (dialog.ShowDialog() == true)
                {
                    // Reached only when the user confirms a file. Cancelling the dialog leaves
                    // every setting and file untouched.
                    SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Import.Ongoing");

                    string importZipFilePath = dialog.FileName;

                    Logger?.Info($"Importing settings file: {importZipFilePath}");

                    // The backup has a fixed name in the app's local data folder, so each import
                    // overwrites the previous backup.
                    string importBackupFile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), "SettingsBackup.zip");

                    // Runs before anything on disk changes. The virtual CheckVersionCompatiblity
                    // is passed as a delegate, so a subclass override decides which archive
                    // versions are accepted.
                    MetaDataCheckResult metaCheckResult = Helpers.SettingsExportImportHelper.CheckMetadata(Logger, AppInformation, _settingsExportImportConfiguration.VersionCompatibility, CheckVersionCompatiblity, importZipFilePath);

                    if (metaCheckResult != MetaDataCheckResult.Success)
                    {
                        string resourceKey = "";
                        // Each failure result maps to its own translated message. That message is
                        // shown both in the status line and in an error box.
                        switch (metaCheckResult)
                        {
                            case MetaDataCheckResult.Unknown:
                                resourceKey = "MinoDor.SettingsImportExport.Import.Error";
                                break;
                            case MetaDataCheckResult.FileMissing:
                                resourceKey = "MinoDor.SettingsImportExport.Import.Error.InvalidZip";
                                break;
                            case MetaDataCheckResult.WrongAppId:
                                resourceKey = "MinoDor.SettingsImportExport.Import.Error.AppIdNotMatch";
                                break;
                            case MetaDataCheckResult.InvalidVersion:
                                resourceKey = "MinoDor.SettingsImportExport.Import.Error.VersionNotMatch";
                                break;
                            default:
                                break;
                        }

                        SettingsExportImportInfo = _language.GetTranslation(resourceKey);
                        AbMessageBox.Show(SettingsExportImportInfo,
                            _language.GetTranslation("MinoDor.SettingsImportExport.Import.Error"),
                            MessageBoxButton.OK,
                            AbMessageBoxImage.Error);
                        return;
                    }

                    // backup settings
                    bool backupOk = await Helpers.SettingsExportImportHelper.CreateZip(Logger, AppInformation, _settingsExportImportConfiguration, importBackupFile);


                    // Without a backup the import stops before the staging folder is touched.
                    if (!backupOk)
                    {
                        SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Import.Error.FailInBackup");
                        Logger?.Error($"Error while importing settings: {SettingsExportImportInfo}");

                        AbMessageBox.Show(SettingsExportImportInfo,
                            _language.GetTranslation("MinoDor.SettingsImportExport.Import.Error"),
                            MessageBoxButton.OK,
                            AbMessageBoxImage.Error);
                        return;
                    }

                    // save settings to temp file
                    string tempExtractPath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), "SettingsImport");

                    // Removes leftovers of an earlier import so only this archive's entries are
                    // staged.
                    if (Directory.Exists(tempExtractPath))
                    {
                        Directory.Delete(tempExtractPath, true);
                    }

                    // Extraction failure stops the import. ReplaceSettingsOnRestart stays unset,
                    // so nothing is replaced at the next start.
                    bool extractionOk = Helpers.SettingsExportImportHelper.ExtractZipFile(Logger, AppInformation, importZipFilePath, tempExtractPath);

                    if (!extractionOk)
                    {
                        SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Import.Error");
                        AbMessageBox.Show(SettingsExportImportInfo,
                            null,
                            MessageBoxButton.OK,
                            AbMessageBoxImage.Error);
                        return;
                    }

                    // A failure here is reported by the outer catch as a generic import error.
                    ProcessSettingsImportData(_settingsExportImportConfiguration, tempExtractPath);

                    // Written before the restart flag is saved. If Save throws, the outer catch
                    // replaces this text with the error text.
                    SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Import.Finish");


                    // Staging alone changes nothing; this flag tells the next start to apply the
                    // staged folder.
                    Settings.ReplaceSettingsOnRestart = true;
                    // Calls Save directly instead of SaveSettings, so any exception, including
                    // ArgumentException, goes to the outer catch.
                    Settings.Save();
                    Logger?.Info($"Setting replace on restart flag");

                    // Only informs the user: the dialog offers OK alone and no restart is
                    // triggered from here.
                    AbMessageBox.Show(_language.GetTranslation("MinoDor.SettingsImportExport.Import.AskForRestart.Desc"),
                        _language.GetTranslation("MinoDor.SettingsImportExport.Import.AskForRestart.Title"),
                        MessageBoxButton.OK,
                        AbMessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from every step, including the folder filtering and the flag
                // save, and shows them as a generic import error.
                SettingsExportImportInfo = _language.GetTranslation("MinoDor.SettingsImportExport.Import.Error");
                Logger?.Error($"Error while importing settings", ex);
                AbMessageBox.Show(SettingsExportImportInfo,
                        null,
                        MessageBoxButton.OK,
                        AbMessageBoxImage.Error);
            }
        }
    }
}
