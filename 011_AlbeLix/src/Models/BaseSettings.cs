/*
 * Persists user and main-window settings as a JSON file and remembers which file an instance
 * belongs to, so Save writes back where Load read from. Load<T> deserializes into any BaseSettings
 * subtype; Save and Load share one static lock across all instances and subtypes, so their file
 * access within the process never overlaps.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using AlbeLix.Models.Enums;

namespace AlbeLix.Models
{
    public class BaseSettings : ISettings
    {
        /// <summary>
        /// Filled by the path constructor or by Load; it is a non-public field, so the JSON
        /// serializer neither writes nor reads it.
        /// </summary>
        protected string SettingsPath;

        public BaseSettings(string path)
        {
            SettingsPath = path;
        }

        public BaseSettings()
        {
        }


        public string Language { get; set; }
        public double Version { get; set; }
        public double? MainWindowWidth { get; set; }
        public double? MainWindowHeight { get; set; }
        public double? MainWindowLeft { get; set; }
        public double? MainWindowTop { get; set; }
        public bool IsMainWindowMaximized { get; set; }
        public bool IsAutomaticUpdateEnabled { get; set; } = true;
        public bool ReplaceSettingsOnRestart { get; set; } = false;
        public bool IsFirstStart { get; set; } = true;
        public ApplicationType LastApplicationType { get; set; } = ApplicationType.None;
        public bool IsExpired { get; set; }
        public bool SubscriptionActivatedScreenShown { get; set; }

        protected static readonly object Lock = new object();

        public virtual void Save()
        {
            lock (Lock)
            {
                SerializationHelper.JsonSerializeToFile(this, SettingsPath);
            }
        }

        public static BaseSettings Load(string filePath)
        {
            return Load<BaseSettings>(filePath);
        }

        public static T Load<T>(string filePath) where T : BaseSettings
        {
            lock (Lock)
            {
                // A missing file yields null, not default settings.
                if (File.Exists(filePath))
                {
                    var result = SerializationHelper.JsonDeserializeFromFile<T>(filePath);
                    if (result != null)
                    {
                        // Restores the path the JSON does not hold, so a later Save targets the
                        // same file.
                        result.SettingsPath = filePath;
                    }

                    return result;
                }

                return null;
            }
        }
    }
}
