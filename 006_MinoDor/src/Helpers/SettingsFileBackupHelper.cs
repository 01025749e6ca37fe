/*
 * Keeps a copy of a settings file that failed to load next to the original, under a unique name
 * from PathHelper, so it can be examined later. A missing file or a failed copy is only logged.
 * Nothing is thrown to the caller, and the original file is left as it is.
 */
using System;
using System.IO;
using AlbeLix.Helpers;
using CytaLin.Commons.Interfaces;

namespace MinoDor.Helpers
{
    public static class SettingsFileBackupHelper
    {
        public static void BackupInvalidSettingsFile(ICytaLin log, string settingsPath)
        {
            try
            {
                if (File.Exists(settingsPath))
                {
                    //Copy existing file into backup file in order to be able to debug/examine the old invalid settings file
                    var path = Path.GetDirectoryName(settingsPath);
                    var name = Path.GetFileNameWithoutExtension(settingsPath);
                    var ext = Path.GetExtension(settingsPath);
                    var invalidSettingsPath = PathHelper.GetUniqueFilePath(path, name, ext);
                    File.Copy(settingsPath, invalidSettingsPath);
                    log?.Info("Created backup of invalid setting file (" + invalidSettingsPath + ") ");
                }
                else
                {
                    log?.Error("Error while securing invalid settings file: File does not exist (" + settingsPath + ")");
                }
            }
            catch (Exception x)
            {
                log?.Error("Error while securing invalid settings file (" + settingsPath + ")", x);
            }
        }
    }
}
