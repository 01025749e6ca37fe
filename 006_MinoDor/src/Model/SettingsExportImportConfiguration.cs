/*
 * Describes what a settings export or import covers: named folders with their entry lists, loose
 * files, and a version compatibility mode.
 */
using MinoDor.Model.Enums;
using System.Collections.Generic;

namespace MinoDor.Model
{
    public class SettingsExportImportConfiguration
    {
        public Dictionary<string, List<string>> Folders { get; private set; } = new Dictionary<string, List<string>>();

        public VersionCompatibility VersionCompatibility { get; private set; }

        public List<string> Files { get; private set; } = new List<string>();

        public SettingsExportImportConfiguration(VersionCompatibility versionCompatibility, Dictionary<string, List<string>> folders = null, List<string> files = null)
        {
            VersionCompatibility = versionCompatibility;
            // A null argument keeps the empty default, so Folders and Files are never null after
            // construction.
            Folders = folders ?? Folders;
            Files = files ?? Files;
        }
    }
}
