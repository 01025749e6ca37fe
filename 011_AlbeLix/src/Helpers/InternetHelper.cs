/*
 * Wraps network and browser tasks: an online check, opening a URL with several fallbacks, a regex
 * email check, and GET and POST requests. OpenUrl moves through its launch attempts by catching
 * each failure and trying the next one. GetDefaultBrowserPath and GetInternetExplorerPath supply
 * the executables it starts. GetRequest builds its query string with BuildUrl, and each request
 * creates and disposes its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace AlbeLix.Helpers
{
    public static class InternetHelper
    {
        public const string UrlEncoded = "application/x-www-form-urlencoded";

        public const string MethodPost = "POST";
        public const string MethodGet = "GET";

        /// <summary>
        /// Blocks the caller during a synchronous download. Only the exact reply "yes" counts, so
        /// any other text, whitespace included, or any exception gives false.
        /// </summary>
        public static bool IsOnline
        {
            get
            {
                try
                {
                    const string serverOnline = "https://status.example/IsServiceOnline.txt";

                    using var client = new WebClient();
                    var result = client.DownloadString(RemoteHostSetting.Resolve(serverOnline));

                    return result == "yes";
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tries the registered default browser first, then the shell, then Edge (Windows 11 and
        /// later only), then Internet Explorer. Returns false when no browser could be started.
        /// </summary>
        public static bool OpenUrl(string website)
        {
            // Set only when no browser path was found. A failed shell launch is then not repeated
            // by the inner catch but passed on to the Edge and Internet Explorer fallbacks.
            var openedDefault = false;

            try
            {
                try
                {
                    var defaultBrowserPath = GetDefaultBrowserPath();
                    if (!string.IsNullOrEmpty(defaultBrowserPath))
                    {
                        Process.Start(defaultBrowserPath, QuoteArgument(website));
                    }
                    else
                    {
                        openedDefault = true;
                        Process.Start(website);
                    }
                }
                catch (Exception)
                {
                    if (openedDefault) throw;

                    // The browser that was found failed to start, so the URL is handed to the
                    // shell instead.
                    Process.Start(website);
                }
            }
            catch (Exception)
            {
                try
                {
                    if (WindowsVersionHelper.Version >= WindowsVersion.Win11)
                    {
                        Process.Start("microsoft-edge:" + website);
                    }
                    else
                    {
                        // Below Windows 11 the exception is rethrown into the catch below, which
                        // tries Internet Explorer; on Windows 11 and later, Edge is started by
                        // prefixing its protocol scheme to the URL.
                        throw;
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var pf = GetInternetExplorerPath();

                        if (!string.IsNullOrEmpty(pf) && File.Exists(pf))
                        {
                            Process.Start(pf, QuoteArgument(website));
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return false;
                }
            }
            // Reached when a launch before the Internet Explorer stage started without throwing.
            return true;
        }

        /// <summary>
        /// Encodes inner quotes as %22, so the URL stays a single command-line argument: a"b
        /// becomes "a%22b".
        /// </summary>
        private static string QuoteArgument(string value)
            => value == null ? null : "\"" + value.Replace("\"", "%22") + "\"";

        private static string GetInternetExplorerPath()
        {
            // Program Files is checked first; on a 64-bit system the x86 folder is checked too.
            // The method returns null when neither folder holds the executable.
            var primaryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Internet Explorer\iexplore.exe");
            if (File.Exists(primaryPath))
                return primaryPath;
            if (WindowsVersionHelper.Is64bit())
            { //64 bit
                var secondaryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\iexplore.exe");
                if (File.Exists(secondaryPath))
                    return secondaryPath;
            }
            return null;
        }

        private static string GetDefaultBrowserPath()
        {
            string browserExe = null;
            // Reads the ProgId of the user's chosen http handler, then the open command registered
            // for that ProgId.
            var defaultBrowserKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\shell\\Associations\\UrlAssociations\\http\\UserChoice", false);
            var progId = defaultBrowserKey?.GetValue("Progid").ToString();
            if (!string.IsNullOrEmpty(progId))
            {
                // The key variable is reused, so the previous key is disposed before each
                // reassignment and once more at the end.
                defaultBrowserKey?.Dispose();
                defaultBrowserKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command");
                var browserPath = defaultBrowserKey?.GetValue("").ToString();
                if (!string.IsNullOrEmpty(browserPath))
                {
                    // Only the executable part of the command line is kept, and that file must
                    // exist.
                    PathHelper.GetPathAndArguments(browserPath, out var exePath, out var _);
                    if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                        browserExe = exePath;
                }
            }
            // Falls back to the machine-wide open command for the http scheme.
            if (string.IsNullOrEmpty(browserExe))
            {
                defaultBrowserKey?.Dispose();
                defaultBrowserKey = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command", false);
                var browserPath = defaultBrowserKey?.GetValue("").ToString();
                if (!string.IsNullOrEmpty(browserPath))
                {
                    PathHelper.GetPathAndArguments(browserPath, out var exePath, out var _);
                    if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                        browserExe = exePath;
                }
            }
            defaultBrowserKey?.Dispose();
            return browserExe;
        }

        /// <summary>
        ///     Checks whether the given email address is correct, by checking for the <c>@</c> sign and a valid
        ///     top-level domain using regex.
        /// </summary>
        /// <param name="email">The email address to validate.</param>
        /// <returns><c>true</c> when the address was valid, <c>false</c> otherwise.</returns>
        public static bool IsEmailValidRegex(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            try
            {
                // The first @ must be at an index above zero, so a missing @ (-1) or an empty
                // local part fails.
                var postingdIthashtag = email.IndexOf("@");
                if (postingdIthashtag <= 0)
                {
                    return false;
                }
                // Everything from the first + up to the @ is dropped, so a local part of name+tag
                // is tested as name. A leading + leaves nothing, and the pattern rejects that.
                if (email.Substring(0, postingdIthashtag).Contains("+"))
                {
                    var postingPlusIthashTag = email.Substring(0, postingdIthashtag).IndexOf("+");
                    var email2 = email.Substring(0, postingPlusIthashTag) + email.Substring(postingdIthashtag);
                    // The pattern requires allowed characters before the @, then dot-terminated
                    // labels or a bracketed start of an IPv4 address, then a top-level domain of 2
                    // to 13 letters or 1 to 3 digits, with an optional closing bracket.
                    return Regex.IsMatch(email2, @"^([\w-\.%]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,13}|[0-9]{1,3})(\]?)$");
                }
                return Regex.IsMatch(email, @"^([\w-\.%]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,13}|[0-9]{1,3})(\]?)$");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Performs a GET request to a url.
        /// </summary>
        /// <param name="url">The base url.</param>
        /// <param name="parameters">The parameters to append.</param>
        /// <returns>The web content.</returns>
        public static async Task<string> GetRequest(string url, Dictionary<string, string> parameters = null, int timeout = 15000)
        {
            // Up to 10 redirects are followed; the client, and through it the handler, is disposed
            // when the method returns.
            var httpClientHandler = new HttpClientHandler
            {
                MaxAutomaticRedirections = 10
            };

            using var client = new HttpClient(httpClientHandler);
            // The timeout is in milliseconds, 15 seconds by default, and exceeding it ends the
            // await with a TaskCanceledException.
            client.Timeout = TimeSpan.FromMilliseconds(timeout);

            var uri = BuildUrl(url, parameters);
            var response = await client.GetAsync(uri);
            // The status code is not checked, so the body of an error response is returned like
            // any other.
            var output = await response.Content.ReadAsStringAsync();
            return output;
        }

        /// <summary>
        ///     Performs a POST request to a url.
        /// </summary>
        /// <param name="url">The base url.</param>
        /// <param name="parameters">The parameters to append.</param>
        /// <returns>The web content.</returns>
        public static async Task<string> PostRequest(string url, Dictionary<string, string> parameters = null, int timeout = 15000)
        {
            var httpClientHandler = new HttpClientHandler
            {
                MaxAutomaticRedirections = 10
            };

            using var client = new HttpClient(httpClientHandler);
            client.Timeout = TimeSpan.FromMilliseconds(timeout);

            // Parameters are sent form-url-encoded in the body; null sends an empty form.
            var content = new FormUrlEncodedContent(parameters ?? new Dictionary<string, string>());
            var response = await client.PostAsync(url, content);
            var output = await response.Content.ReadAsStringAsync();
            return output;
        }

        public static string BuildUrl(string url, Dictionary<string, string> parameters)
        {
            // Null returns the URL unchanged, and so does an empty dictionary, since the loop
            // never runs.
            if (parameters == null) return url;

            var stringBuilder = new StringBuilder();
            stringBuilder.Append(url);
            var addingParameters = true;
            foreach (var key in parameters.Keys)
            {
                // The first pair gets ? and later pairs get &: base with a="1 2" and b="x" gives
                // base?a=1%202&b=x.
                if (addingParameters)
                {
                    addingParameters = false;
                    stringBuilder.Append("?");
                }
                else
                {
                    stringBuilder.Append("&");
                }

                parameters.TryGetValue(key, out var value);

                // A null value throws rather than being written as empty.
                if (value == null)
                    throw new Exception("Parameter Hashmap corrupt!");

                stringBuilder.Append(Uri.EscapeDataString(key));
                stringBuilder.Append("=");
                stringBuilder.Append(Uri.EscapeDataString(value));
            }
            return stringBuilder.ToString();
        }
    }
}
