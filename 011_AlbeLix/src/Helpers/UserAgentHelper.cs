/*
 * Builds a custom user-agent header value by joining the app name, version string and promo tag
 * with slashes, either from an AppInformation or from the three strings directly.
 */
using AlbeLix.Models;

namespace AlbeLix.Helpers
{
    public static class UserAgentHelper
    {
        /// <summary>
        /// Name of the custom header this value is meant for.
        /// </summary>
        public const string XUserAgentHeader = "x-abs-useragent";

        /// <summary>
        /// Create User-Agent header based on the format: "appName/version/promoTag"
        /// </summary>
        /// <param name="appInformation">Application's info</param>
        /// <returns>User-Agent Header string value</returns>
        public static string CreateUserAgentHeaderValue(AppInformation appInformation)
        {
            // Reads three properties from appInformation, so a null argument throws.
            return CreateUserAgentHeaderValue(appInformation.AppName, appInformation.VersionString, appInformation.PromoTag);
        }

        /// <summary>
        /// Create User-Agent header based on the format: "appName/version/promoTag"
        /// </summary>
        /// <param name="appName">Application name</param>
        /// <param name="version">Application version</param>
        /// <param name="promoTag">Promo tag</param>
        /// <returns>User-Agent Header string value</returns>
        public static string CreateUserAgentHeaderValue(string appName, string version, string promoTag)
        {
            // Example: "Foo", "1.2.0" and "web" give "Foo/1.2.0/web". A null part becomes empty,
            // so a null promoTag gives "Foo/1.2.0/".
            return $"{appName}/{version}/{promoTag}";
        }
    }
}
