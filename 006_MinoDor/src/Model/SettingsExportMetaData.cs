/*
 * Holds the version and app id of a settings export, and the local time the two-argument
 * constructor stamps; the empty constructor leaves all three at defaults.
 */
using System;

namespace MinoDor.Model
{
    public class SettingsExportMetaData
    {
        public double Version { get; set; }
        public int AppId { get; set; }
        public DateTime Created { get; set; }
        
        public SettingsExportMetaData() {}

        public SettingsExportMetaData(double version, int appId)
        {
            Version = version;
            AppId = appId;
            Created = DateTime.Now;
        }
    }
}
