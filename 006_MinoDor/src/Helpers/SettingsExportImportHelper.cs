/*
 * Exports settings from the app's local data folder into a zip and brings them back in. For
 * export, CreateZip picks top-level files named in the configuration. GetFilesFromFolders,
 * ProcessDirectory and AddToResult build a map from zip folder key to file paths. ZipFiles then
 * writes a SettingsMetaData.json entry, the top-level files and the folder contents. For import,
 * CheckMetadata reads that metadata entry, ExtractZipFile unpacks every other entry under a target
 * folder, and ReplaceSettings copies a folder tree over another. CleanUpAfterImport deletes the
 * SettingsImport folder and SettingsBackup.zip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AlbeLix.Extensions;
using AlbeLix.Models;
using MinoDor.Model;
using MinoDor.Model.Enums;
using CytaLin.Commons.Interfaces;

namespace MinoDor.Helpers
{
    public static class SettingsExportImportHelper
    {
        /// <summary>
        /// Runs on a task-factory task; any exception is logged and gives false, otherwise the
        /// result is whether the zip file exists after writing.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> CreateZip(ICytaLin log, AppInformation appInformation, SettingsExportImportConfiguration configuration, string zipFullPath)
        {
            return await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var path = AlbeLix.Helpers.ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
                    // Only files directly in the settings folder are matched, by exact file name:
                    // 'a.json' is taken only if configuration.Files holds 'a.json'.
                    var filesToZip = Directory.GetFiles(path).Where(a => configuration.Files.Contains(Path.GetFileName(a))).ToList();
                    var folderItems = GetFilesFromFolders(configuration.Folders, path);
                    log?.Info($"{filesToZip.Count} files for settings export are detected and {folderItems?.Count??0} folders in path '{path}'");
                    // The configured folder keys go in separately so ZipFiles can tell configured
                    // folders from nested keys that AddToResult produced.
                    return ZipFiles(appInformation, zipFullPath, filesToZip, folderItems, configuration.Folders?.Keys.ToList());
                }
                catch (Exception exception)
                {
                    log?.Error("Error while exporting settings", exception);
                    return false;
                }
            });
        }

        /// <summary>
        /// Checks run in order: missing entry gives FileMissing, app ID mismatch gives WrongAppId,
        /// a false result from the supplied version check gives InvalidVersion, and anything thrown
        /// gives Unknown. Success is returned only when all pass.
        /// </summary>
        public static MetaDataCheckResult CheckMetadata(ICytaLin log, AppInformation appInformation, VersionCompatibility versionCompatibility, Func<VersionCompatibility, double, double, bool> checkVersionCompatibility, string zipFilePath)
        {
            try
            {
                using (var archive = ZipFile.OpenRead(zipFilePath))
                {
                    // Matches only a root entry named exactly SettingsMetaData.json, the name
                    // AddSettingsExportMetaData writes.
                    var fileInZip = archive.Entries.FirstOrDefault(a => a.FullName.Equals("SettingsMetaData.json"));
                    if (fileInZip == null)
                    {
                        log?.Error("Error while checking metadata file: Missing metadata file");
                        return MetaDataCheckResult.FileMissing;
                    }
                    // The entry is extracted to a fixed name in the temp folder, overwriting an
                    // earlier copy, then read back as text.
                    var filePath = Path.Combine(Path.GetTempPath(), "SettingsMetaData.json");
                    fileInZip.ExtractToFile(filePath, true);
                    var json = File.ReadAllText(filePath);
                    // A JSON body of null leaves metaData null, so the next line throws and the
                    // result is Unknown.
                    var metaData = System.Text.Json.JsonSerializer.Deserialize<SettingsExportMetaData>(json);
                    if (metaData.AppId != appInformation.AppId)
                    {
                        log?.Error("Error while checking metadata file: Wrong App ID found");
                        return MetaDataCheckResult.WrongAppId;
                    }
                    // The function receives the compatibility mode, the archive's recorded version
                    // and the running app's version, in that order.
                    if (!checkVersionCompatibility(versionCompatibility, metaData.Version, appInformation.Version))
                    {
                        log?.Error("Error while checking metadata file: Version does not match");
                        return MetaDataCheckResult.InvalidVersion;
                    }
                    return MetaDataCheckResult.Success;
                }
            }
            catch (Exception exception)
            {
                log?.Error("Error while checking metadata file", exception);
                return MetaDataCheckResult.Unknown;
            }
        }

        /// <summary>
        /// Extracts every entry except the metadata file under targetFolder, replacing existing
        /// files. Any exception is logged and gives false; entries extracted before the failure
        /// stay on disk.
        /// </summary>
        public static bool ExtractZipFile(ICytaLin log, AppInformation appInformation, string zipFilePath, string targetFolder)
        {
            try
            {
                using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Read))
                {
                    // Normalised root ending in exactly one separator, so a sibling folder such as
                    // Settings2 does not pass a prefix check against Settings.
                    var targetRoot = Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    foreach (var entry in archive.Entries)
                    {
                        var targetFilePath = Path.Combine(targetFolder, entry.FullName);
                        // An entry whose resolved path leaves the root, such as '..\x.json', is
                        // skipped without failing the extraction.
                        if (!Path.GetFullPath(targetFilePath).StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        if (entry.FullName.Equals("SettingsMetaData.json"))
                        {
                            continue;
                        }

                        // Entries ending in a separator are treated as folders, whether or not the
                        // folder exists already. Zip entries written with '/' do not match this
                        // check on Windows.
                        if (entry.FullName.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            Directory.CreateDirectory(targetFilePath);
                        }
                        else
                        {
                            // Parent folders are created for file entries because the archive need
                            // not contain a separate entry for each folder.
                            if (!Directory.Exists(Path.GetDirectoryName(targetFilePath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                            }
                            // Check if file exists already
                            if (File.Exists(targetFilePath))
                            {
                                // Deleted first because ExtractToFile without an overwrite flag
                                // throws when the target file exists.
                                File.Delete(targetFilePath);
                            }
                            // Extract the file from the zip
                            entry.ExtractToFile(targetFilePath);
                        }
                    }
                }
                log?.Info("Finished extracting ZIP file");
                return true;
            }
            catch(Exception exception)
            {
                log?.Error("Error while extracting ZIP file", exception);
                return false;
            }
        }

        /// <summary>
        /// Recursively copies the source tree into the target, overwriting same-named files; files
        /// found only in the target are kept. Exceptions are not caught here.
        /// </summary>
        public static void ReplaceSettings(string sourceDirectory, string targetDirectory)
        {
            // Create destination directory if it doesn't exist
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            // Copy files
            foreach (var file in Directory.GetFiles(sourceDirectory))
            {
                var targetFile = Path.Combine(targetDirectory, Path.GetFileName(file));
                File.Copy(file, targetFile, true);
            }

            // Recursively copy subdirectories
            foreach (var subdir in Directory.GetDirectories(sourceDirectory))
            {
                var destinationSubdir = Path.Combine(targetDirectory, Path.GetFileName(subdir));
                // Each subfolder maps to a same-named folder under the target, so the relative
                // layout is kept.
                ReplaceSettings(subdir, destinationSubdir);
            }
        }
        
        /// <summary>
        /// Deletes the import working folder recursively and the backup zip under the settings
        /// path; either may be absent.
        /// </summary>
        public static void CleanUpAfterImport(string settingsPath)
        {
            // Delete import directory
            var importDir = Path.Combine(settingsPath, "SettingsImport");
            if (Directory.Exists(importDir))
            {
                Directory.Delete(importDir, true);
            }
            // Delete backup zip
            var backupZip = Path.Combine(settingsPath, "SettingsBackup.zip");
            if (File.Exists(backupZip))
            {
                File.Delete(backupZip);
            }
        }
        
        /// <summary>
        /// Creates or truncates the zip and writes the metadata entry first. Top-level files go at
        /// the zip root, then folder contents go under their keys. Files deleted since selection
        /// are skipped. Returns whether the zip file exists afterwards.
        /// </summary>
        private static bool ZipFiles(AppInformation appInformation, string zipFullPath, List<string> filesToZip, Dictionary<string, List<string>> folderItems, List<string> settingFolderKeys)
        {
            using (var fileStream = new FileStream(zipFullPath, FileMode.Create))
            {
                using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    AddSettingsExportMetaData(appInformation, archive);
                    foreach (var f in filesToZip)
                    {
                        if (!File.Exists(f))
                        {
                            continue;
                        }
                        archive.CreateEntryFromFile(f, Path.GetFileName(f));
                    }
                    // With no configured folder keys, folder contents are left out entirely.
                    if (settingFolderKeys != null)
                    {
                        foreach (var entry in folderItems)
                        {
                            // A configured key is used as is; any other key, such as 'Data\Sub'
                            // from AddToResult, gets its own folder entry first.
                            var folderKey = settingFolderKeys.FirstOrDefault(a=>a==entry.Key);
                            if (folderKey == null)
                            {
                                // This is a folder inside the settings -> create new location in Zip
                                folderKey = entry.Key;
                                // The entry name ends in the platform separator, which is the
                                // folder test ExtractZipFile applies on import.
                                archive.CreateEntry($"{folderKey}{Path.DirectorySeparatorChar}");
                            }

                            // A one-segment key such as 'Data' checks its file list for null
                            // first; a nested key such as 'Data\Sub' uses it directly. Both place
                            // each existing file at key, separator, file name.
                            var keySplit = folderKey.Split(Path.DirectorySeparatorChar);
                            if (keySplit.Count() <= 1)
                            {
                                if (entry.Value != null)
                                {
                                    // Add updated files to folder in ZipArchive
                                    foreach (var s in entry.Value)
                                    {
                                        var folderPath = $"{folderKey}{Path.DirectorySeparatorChar}";
                                        if (!File.Exists(s))
                                        {
                                            continue;
                                        }
                                        // For key 'Data' and file '...\Data\a.json' the entry name
                                        // is 'Data\a.json'.
                                        var targetFolder = Path.Combine(folderPath, Path.GetFileName(s));
                                        archive.CreateEntryFromFile(s, targetFolder);
                                    }
                                }
                            }
                            else
                            {
                                foreach (var s in entry.Value)
                                {
                                    var folderPath = $"{folderKey}{Path.DirectorySeparatorChar}";
                                    if (!File.Exists(s))
                                    {
                                        continue;
                                    }
                                    var targetFolder = Path.Combine(folderPath, Path.GetFileName(s));
                                    archive.CreateEntryFromFile(s, targetFolder);
                                }
                            }
                        }
                    }
                }
            }
            // Checked after both using blocks have closed, so the archive has been written out.
            return File.Exists(zipFullPath);
        }

        /// <summary>
        /// Serialises the app version and ID to JSON as the SettingsMetaData.json entry that
        /// CheckMetadata reads; disposing the writer flushes and closes the entry stream.
        /// </summary>
        private static void AddSettingsExportMetaData(AppInformation appInfo, ZipArchive archive)
        {
            var metaData = new SettingsExportMetaData(appInfo.Version, appInfo.AppId);
            var json = System.Text.Json.JsonSerializer.Serialize(metaData);
            using (var writer = new StreamWriter(archive.CreateEntry("SettingsMetaData.json").Open()))
                writer.Write(json);
        }

        /// <summary>
        /// With no file list, AddToResult records the folder and each subfolder recursively. The
        /// folder's own key is then overwritten with its top-level files. With a list, only
        /// top-level files whose names appear in it are kept, and subfolders are ignored.
        /// </summary>
        private static void ProcessDirectory(string folderPath, string folderName, List<string> fileList, Dictionary<string, List<string>> result)
        {
            List<string> files;
            // If the fileList is empty, get all files in the directory
            if (fileList == null || fileList.Count == 0)
            {
                files = Directory.GetFiles(folderPath).ToList();
                // A configured name containing a separator, such as 'A\B', is kept as the key;
                // otherwise the key is the folder's last segment, such as 'Data'.
                AddToResult(folderPath, "", folderName.Contains(Path.DirectorySeparatorChar) ? folderName : null, result);
            }
            else
            {
                // Get the specific files from the fileList
                var filesInDir = Directory.GetFiles(folderPath);
                files = filesInDir.Where(file => fileList.Contains(Path.GetFileName(file))).ToList();
            }

            result[folderName] = files;
        }

        /// <summary>
        /// Depth-first: a folder's key is the given name if any, else its own name prefixed by the
        /// parent's key. Folder Data with subfolder Sub yields 'Data' and 'Data\Sub'. An existing
        /// key is overwritten.
        /// </summary>
        private static void AddToResult(string folderPath, string relativePath, string name, Dictionary<string, List<string>> result)
        {
            var filesInDir = Directory.GetFiles(folderPath).ToList();
            var dirName = string.IsNullOrEmpty(name) ? 
                string.IsNullOrEmpty(relativePath) ? Path.GetFileName(folderPath) : 
                    $"{relativePath}{Path.DirectorySeparatorChar}{Path.GetFileName(folderPath)}" : name;
            result[dirName] = filesInDir;
            
            var subDirs = Directory.GetDirectories(folderPath);
            foreach (var subDir in subDirs)
            {
                AddToResult(subDir, dirName, null, result);
            }
        }

        /// <summary>
        /// Configured folders that do not exist under the root are skipped; a null configuration
        /// yields an empty map.
        /// </summary>
        private static Dictionary<string, List<string>> GetFilesFromFolders(Dictionary<string, List<string>> settingFolderDict, string rootPath)
        {
            var result = new Dictionary<string, List<string>>();

            if (settingFolderDict != null)
            {
                foreach (var pair in settingFolderDict)
                {
                    var folderName = pair.Key;
                    var fileList = pair.Value;
                    var folderPath = Path.Combine(rootPath, folderName);
                    if (Directory.Exists(folderPath))
                    {
                        ProcessDirectory(folderPath, folderName, fileList, result);
                    }
                }
            }

            return result;
        }
    }
}
