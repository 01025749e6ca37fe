using System;
using System.Collections.Specialized;
using System.Configuration;

namespace AlbeLix.Helpers
{
    /// <summary>
    ///     Reads the remote hosts that the code names through the exe config's appSettings: an entry whose key is a host
    ///     name (e.g. <c>login-api.obrotia.de</c>) replaces that host's scheme and authority by its value
    ///     (e.g. <c>http://127.0.0.1:8080</c>). Without an entry the code's own URL stays.
    /// </summary>
    public static class RemoteHostSetting
    {
        // Read once: under Mono, loading System.Web (RestSharp and log4net use it) replaces the process's configuration.
        private static readonly NameValueCollection Hosts = new NameValueCollection(ConfigurationManager.AppSettings);

        public static string Resolve(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;

            var schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd < 0)
                return url;

            var hostStart = schemeEnd + 3;
            var authorityEnd = url.IndexOf('/', hostStart);
            if (authorityEnd < 0)
                authorityEnd = url.Length;

            var host = url.Substring(hostStart, authorityEnd - hostStart).Split(':')[0];
            var replacement = Hosts[host];

            return string.IsNullOrWhiteSpace(replacement) ? url : replacement.TrimEnd('/') + url.Substring(authorityEnd);
        }
    }
}
