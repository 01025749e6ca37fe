/*
 * Holds descriptive data about an application build, such as identity, numeric version, branding,
 * build identifiers and a Features set of switches, in a shape System.Text.Json can read and
 * write.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Serialization;

namespace AlbeLix.Models
{
    /// <summary>
    /// POCO for std app information
    /// </summary>
    public class AppInformation
    {
        public AppInformation()
        {
            Features = new Features();
        }

        public AppInformation DeepCopy()
        {
            // MemberwiseClone is shallow, so AdditionalParameters remains shared with the
            // original; only Features gets its own copy.
            var infoCopy = (AppInformation)MemberwiseClone();
            infoCopy.Features = Features.DeepCopy();
            return infoCopy;
        }

        /// <summary>
        /// JsonInclude lets the deserializer assign the dictionary through its private setter.
        /// </summary>
        [JsonInclude] 
        public Dictionary<string, string> AdditionalParameters { get; private set; } = new Dictionary<string, string>();

        public Features Features { get; set; }

        public int AppId { get; set; }
        public string AppName { get; set; }
        public double Version { get; set; }

        public string VersionString
        {
            get
            {
                // A whole number like 2.0 prints as "2", so ".0" is appended to give "2.0"; 2.5
                // prints as "2.5".
                if ((Version % 1).Equals(0))
                    return Version.ToString(CultureInfo.InvariantCulture) + ".0";
                return Version.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string PromoTag { get; set; }
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public int Year { get; set; }
        public string BuildNumber { get; set; }
        public string BuildId { get; set; }
        public Purpose Purpose { get; set; }
        public string ProVersionAppender { get; set; }
        public string SetupAppId { get; set; }
        public bool DebugMode { get; set; }
        public bool XamlDebugMode { get; set; }
    }
}
