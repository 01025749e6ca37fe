using System;
using System.IO;
using System.Reflection;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using Microsoft.Win32;

namespace AlbeLix.Helpers
{
    public static class ApplicationPathHelper
    {
        private const string _registryEntryUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        ///     Gets the application path.
        /// </summary>
        /// <returns>Path to the applications base directory.</returns>
        public static string GetApplicationPath()
        {
            // Assembly.GetEntryAssembly returns null when the process was not started from a
            // managed executable, as under some test hosts, so the AppDomain base directory is
            // used instead.
            var rootPath = Assembly.GetEntryAssembly();
            if (rootPath == null) // no entry assembly, perhaps test run
            {
                var basePath = AppDomain.CurrentDomain.BaseDirectory;

                return basePath;
            }

            // Location is the full path of the entry executable, so this yields the folder that
            // holds it.
            return Path.GetDirectoryName(rootPath.Location);
        }

        /// <summary>
        ///     Returns the application json settings file path.
        /// </summary>
        /// <returns>Path to the applications json settings file.</returns>
        public static string GetApplicationJsonSettingsPath(string companyName, string appName)
        {
            // Creating the path also creates the company and app folders under local app data, so
            // the settings file's folder always exists afterwards.
            var filePath =
                Path.Combine(GetApplicationLocalAppDataPath(companyName, appName), "Settings.json");

            return filePath;
        }

        /// <summary>
        ///     Returns the ApplicationJsonSettingsPath for the specified AppInformation.
        /// </summary>
        /// <returns>Path to the applications json settings file.</returns>
        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            // A null appInformation passes null names on, which the guard in
            // GetApplicationLocalAppDataPath rejects with ArgumentNullException.
            return GetApplicationJsonSettingsPath(appInformation?.CompanyName, appInformation?.AppName);
        }

        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            Guard.ThrowIfNull(appInformation, nameof(appInformation));
            return GetApplicationLocalAppDataPath(appInformation.CompanyName, appInformation.AppName);
        }

        /// <summary>
        ///     Returns the application local app data path.
        /// </summary>
        /// <returns>Path to the applications local app data folder.</returns>
        public static string GetApplicationLocalAppDataPath(string companyName, string appName)
        {
            // Both names become folder names, so null, empty or whitespace values are rejected
            // before any path is built.
            Guard.ThrowIfNullOrWhitespace(companyName, nameof(companyName));
            Guard.ThrowIfNullOrWhitespace(appName, nameof(appName));

            // The company folder is created by GetCompanyLocalAppDataPath before the app folder is
            // added beneath it.
            var localAppPath = Path.Combine(GetCompanyLocalAppDataPath(companyName), appName);

            // make sure the folder exists
            if (!Directory.Exists(localAppPath)) Directory.CreateDirectory(localAppPath);

            return localAppPath;
        }

        /// <summary>
        ///     Returns the company's local app data path, used to store setting files.
        /// </summary>
        /// <returns>Path to the company local app data folder.</returns>
        public static string GetCompanyLocalAppDataPath(string companyName)
        {
            Guard.ThrowIfNullOrWhitespace(companyName, nameof(companyName));

            // read the local app data folder from the machine
            var localAppDataFolder =
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // append app information
            var localAppPath = Path.Combine(localAppDataFolder, companyName);

            // make sure the folder exists
            if (!Directory.Exists(localAppPath)) Directory.CreateDirectory(localAppPath);

            return localAppPath;
        }

        /// <summary>
        ///     Returns the  language folder of the application.
        /// </summary>
        /// <returns>String containing the language folder path.</returns>
        public static string GetLanguageFolderPath()
        {
            var folder = Path.Combine(GetApplicationPath(), "Assets");
            // Path.Combine never returns an empty string when one part is non-empty, so the
            // Languages folder is always appended.
            if (!string.IsNullOrEmpty(folder)) folder = Path.Combine(folder, "Languages");

            return folder;
        }

        /// <summary>
        ///     Returns the path to the translator.
        /// </summary>
        /// <returns>String containing the path to the translator.</returns>
        public static string GetTranslatorPath()
        {
            return Path.Combine(GetApplicationPath(), "AbTranslator.exe");
        }

        /// <summary>
        ///     Returns the path to the app launcher.
        /// </summary>
        /// <returns>String containing the path to the launcher.</returns>
        public static string GetNordaZaPath(AppInformation appInfo, bool includeFileName = true,
            ICytaLin log = null)
        {
            // Null when no install location is found in the registry; callers receive null instead
            // of a path.
            var appPath = GetInstallFolderPath(appInfo, log);
            if (string.IsNullOrEmpty(appPath)) return null;

            if (includeFileName)
            {
                var fileName = "NordaZa.exe";
                return Path.Combine(appPath, fileName);
            }

            return appPath;
        }

        public static string GetInstallFolderPath(AppInformation appInfo, ICytaLin log = null)
        {
            Guard.ThrowIfNull(appInfo, nameof(appInfo));

            // Both an empty id and the literal placeholder count as unset, and either one throws.
            if (string.IsNullOrEmpty(appInfo.SetupAppId) ||
                appInfo.SetupAppId.Equals("SetupAppIdPlaceholder"))
                throw new ArgumentException("SetupAppId in AppInformation is not set", nameof(appInfo));

            // The id with the "_is1" suffix is tried first and the bare id only when that key is
            // missing, in the 32-bit view.
            var key = GetProgramKey(log, RegistryView.Registry32, appInfo.SetupAppId + "_is1", false) ??
                      GetProgramKey(log, RegistryView.Registry32, appInfo.SetupAppId, false);

            if (key != null)
            {
                var instPath32 = key.GetValue("InstallLocation")?.ToString();
                key.Dispose();
                // A registry entry whose InstallLocation is missing or points to a folder that no
                // longer exists is skipped, so the 64-bit view still gets a chance.
                if (Directory.Exists(instPath32)) return instPath32;
            }

            // The 64-bit registry view is searched only on 64-bit Windows, using the same two key
            // names in the same order.
            if (WindowsVersionHelper.Is64bit())
            {
                var key64 = GetProgramKey(log, RegistryView.Registry64, appInfo.SetupAppId + "_is1", false) ??
                            GetProgramKey(log, RegistryView.Registry64, appInfo.SetupAppId, false);

                if (key64 != null)
                {
                    var instPath64 = key64.GetValue("InstallLocation")?.ToString();
                    key64.Dispose();
                    if (Directory.Exists(instPath64)) return instPath64;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when the key is missing and when opening it throws; the error is
        /// logged only if a log is given.
        /// </summary>
        private static RegistryKey GetProgramKey(ICytaLin log, RegistryView view, string id, bool write)
        {
            try
            {
                using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstallKey = localKey.OpenSubKey(_registryEntryUninstall, write))
                {
                    var programKey = uninstallKey?.OpenSubKey(id, write);
                    return programKey;
                }
            }
            catch (Exception e)
            {
                log?.Error("Error while getting registry key", e);
            }

            return null;
        }
    }
}
