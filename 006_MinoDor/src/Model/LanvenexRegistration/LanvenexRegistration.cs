/*
 * Gates the app behind a per-machine activation. CheckLanvenexRegistration first looks for a
 * stored license and shows the registration window only when none matches, appending a license
 * line after a successful dialog. Stored licenses compare against a SHA-256 hex string of the
 * machine name, so files copied to another machine don't match. Two formats are read in order: a
 * legacy single-hash file, which is deleted on mismatch, then a file with one "version:hash" line
 * per activation. SerialOnlineCheck asks a remote endpoint whether a serial code is valid for an
 * app name.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlbeLix.Helpers;
using AlbeLix.Models;
using MinoDor.View.Controls.LanveNexRegistration;
using CytaLin.Commons.Interfaces;
using RestSharp;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace MinoDor.Model.LanvenexRegistration
{
    public class LanvenexRegistration
    {
        private static readonly string _url = RemoteHostSetting.Resolve("https://mobile-coupon-manager-api.vendor.example");
        private static readonly string _route = "/mobile-reg.php";

        private static readonly string _appNameParameter = "app";
        private static readonly string _codeParameter = "code";
        private static readonly string _mailParameter = "mail";

        /// <summary>
        /// A matching stored license returns true without any UI; the alternative name, when given,
        /// replaces the app name shown in the window.
        /// </summary>
        public static bool CheckLanvenexRegistration(AppInformation appInfo, string userMail, ICytaLin logger, string alternativeAppName = null)
        {
            var activated = CheckLicense(appInfo, logger);
            if (activated) return true;

            var activation = new LanvenexRegistrationWindow(alternativeAppName ?? appInfo.AppName, userMail, logger);
            var result = activation.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true writes a license, so
            // closing the window another way saves nothing.
            if (result.HasValue && result.Value)
                SaveLicense(appInfo);

            // GetValueOrDefault turns a null dialog result into false.
            return result.GetValueOrDefault();
        }

        /// <summary>
        /// Checks the legacy file first because it may delete a stale file, then scans the newer
        /// multi-line file.
        /// </summary>
        private static bool CheckLicense(AppInformation appInfo, ICytaLin logger)
        {
            // old activation check in .cblicense
            bool activation = CheckOldCbActivation(appInfo, logger);
            if (activation)
            {
                return true;
            }

            var licfile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), "cb.license");

            if (File.Exists(licfile))
            {
                string[] licenses = File.ReadAllLines(licfile);
                if (licenses.Length > 0)
                {
                    string hash = GenerateHashCode();

                    foreach (string license in licenses)
                    {
                        // For a line "3:ab12…", delim is 1 and the text after the colon is
                        // compared to the hash. The version prefix is never checked, so a license
                        // saved under any version matches. Lines with no colon or a leading colon
                        // give delim of -1 or 0 and are skipped.
                        int delim = license.IndexOf(':');
                        if (delim > 0)
                        {
                            string appversion = license.Substring(delim + 1);
                            if (appversion.Equals(hash))
                                return true;
                        }
                    }
                }
            }

            return false;
        }


        private static void SaveLicense(AppInformation appInfo)
        {
            var licfile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), "cb.license");
            // Only the whole version is written, so 3.7 is stored as "3".
            int ver = (int)Math.Floor(appInfo.Version);
            string hash = GenerateHashCode();

            //Save license
            File.AppendAllText(licfile, string.Format("{0}:{1}", ver, hash) + Environment.NewLine);
        }

        private static bool CheckOldCbActivation(AppInformation appInfo, ICytaLin logger)
        {
            var licfile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), ".cblicense");

            if (File.Exists(licfile))
            {
                string hash = GenerateHashCode();

                // Trim tolerates a trailing newline. A mismatched file is removed, so later checks
                // skip it and fall through to cb.license.
                if (File.ReadAllText(licfile).Trim() != hash)
                {
                    File.Delete(licfile);
                    logger?.Info("Invalid license file found and removed.");
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        private static string GenerateHashCode()
        {
            var sha256 = new SHA256Managed();

            // The machine name is hashed as ASCII, where non-ASCII characters become '?', so names
            // differing only in such characters give the same hash.
            byte[] bHash = sha256.ComputeHash(Encoding.ASCII.GetBytes(Environment.MachineName), 0, Encoding.ASCII.GetByteCount(Environment.MachineName));
            // Each of the 32 hash bytes becomes two lowercase hex digits, giving a 64-character
            // string.
            return bHash.Aggregate(string.Empty, (current, bit) => current + bit.ToString("x2"));
        }

        /// <summary>
        /// Throws ArgumentNullException for an empty or null app name or serial; email is optional
        /// and is sent only when non-empty.
        /// </summary>
        internal static async Task<bool> SerialOnlineCheck(string appName, string serial, string email)
        {
            if (string.IsNullOrEmpty(appName)) throw new ArgumentNullException(nameof(appName));
            if (string.IsNullOrEmpty(serial)) throw new ArgumentNullException(nameof(serial));

            var client = new RestClient(_url);
            var request = new RestRequest(_route, Method.Get);

            request.AddQueryParameter(_appNameParameter, appName);
            request.AddQueryParameter(_codeParameter, serial);
            if (!string.IsNullOrEmpty(email)) request.AddQueryParameter(_mailParameter, email);

            var cts = new System.Threading.CancellationTokenSource();
            var response = await client.ExecuteAsync(request, cts.Token);
            // Only status 200 is parsed, and any other status returns false. A body whose "result"
            // is 1 or more returns true. A body missing "result" or not valid JSON makes this
            // method throw instead of returning.
            if (new[] { HttpStatusCode.OK }.Contains(response.StatusCode))
            {
                var node = JsonNode.Parse(response.Content);
                var result = node["result"].GetValue<int>();
                if (result > 0) return true;
            }
            return false;
        }
    }
}
