/*
 * Shared file and folder names for settings backups, exports, imports and system information
 * archives, plus two key names for the login client id and secret.
 */
namespace MinoDor.Model
{
    public class StringConstants
    {
        public const string PreviousSettingsBackupFileName = "SettingsBackup.zip";

        public const string ExportSettingsFileName = "Settings.zip";

        public const string ExportSettingsMetaDataFileName ="SettingsMetaData.json";

        public const string SystemInformationFileName = "SystemInformation.zip";

        public const string ImportedSettingsFolderName = "SettingsImport";

        /// <summary>
        /// The login client id
        /// </summary>
        public const string LoginClientId = "ClientId";

        /// <summary>
        /// The login client secret
        /// </summary>
        public const string LoginClientSecret = "ClientSecret";
    }
}
