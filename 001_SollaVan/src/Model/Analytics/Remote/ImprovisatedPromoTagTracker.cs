/*
 * Reports a promotion tag to a key server at most once per install, keeping a plain text file of
 * confirmed tags under the application's local app data folder. The public TrackPromoTag checks
 * its inputs and returns early when the tag is already in that file. Otherwise it sends an
 * isEnabled GET request with email, app and feature values, and on a "true" reply the private
 * overload appends the tag. LoadTracks and TrackPromoTag both get the file path from
 * GetTrackFilePath, so reading and writing are both skipped when no app data path exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin.Commons;
using CytaLin.Commons.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// The Class provides a very simple tracking method for our new Key Server.
    /// </summary>
    internal class ImprovisatedPromoTagTracker
    {
        private const string Api = "https://key.vendor.example/index.php";
        private const string ParameterEmail = "email";
        private const string ParameterPromoTag = "affiliate";
        private const string ParameterAppName = "appName";
        private const string ParameterAppId = "appId";
        private const string ParameterVersion = "version";
        private const string ParameterLanguageCode = "lang";
        private const string ParameterMethod = "method";
    
        /// <summary>
        /// Public names of the build and feature query keys, which are added to the request under
        /// the conditions below.
        /// </summary>
        public const string ParameterBuildNumber = "buildNumber";
        public const string ParameterBuildId = "buildId";
        public const string ParameterFeatureAdvertisment = "feat_adv";
        public const string ParameterFeatureRegistration = "feat_reg";
        public const string ParameterFeatureTip = "feat_tip";
        public const string ParameterFeatureExpires = "feat_exp";

        public static async Task TrackPromoTag(string email, AppInformation appInformation, CultureInfo cultureInfo)
        {
            // A blank or whitespace-only email raises ArgumentNullException, named after the email
            // query key rather than the parameter.
            if (string.IsNullOrWhiteSpace(email))
                throw new ArgumentNullException(ParameterEmail);
            if (appInformation == null)
                throw new ArgumentNullException(nameof(appInformation));
            // An app id of zero or less is rejected before any file or network access.
            if (!(appInformation.AppId > 0))
                throw new ArgumentException("AppInformation.AppId has to be greater then 0");
            if (string.IsNullOrWhiteSpace(appInformation.PromoTag))
                throw new ArgumentNullException("PromoTag");
            
            // This check runs before any request, so a tag that is already recorded costs only a
            // file read.
            if (IsPromoTagTracked(appInformation))
                return;
            
            var parameter = new Dictionary<string, string>
            {
                {ParameterMethod, "isEnabled"},
                {ParameterEmail, email},
                {ParameterAppId, appInformation.AppId.ToString()},
                {ParameterVersion, appInformation.Version.ToString(CultureInfo.InvariantCulture)},
                {ParameterPromoTag, appInformation.PromoTag}
            };

            // Build number, build id and app name are sent only when non-blank, while the four
            // feature values are always added.
            if (!string.IsNullOrWhiteSpace(appInformation.BuildNumber))
                parameter.Add(ParameterBuildNumber, appInformation.BuildNumber);
            if (!string.IsNullOrWhiteSpace(appInformation.BuildId))
                parameter.Add(ParameterBuildId, appInformation.BuildId);
            if (!string.IsNullOrWhiteSpace(appInformation.AppName))
                parameter.Add(ParameterAppName, appInformation.AppName);

            parameter.Add(ParameterFeatureAdvertisment, appInformation.Features.Advertisements.ToString());
            parameter.Add(ParameterFeatureExpires, appInformation.Features.Expires.ToString());
            parameter.Add(ParameterFeatureRegistration, appInformation.Features.LiteRegistration.ToString());
            parameter.Add(ParameterFeatureTip, appInformation.Features.TipScreen.ToString());

            // With a null culture the lang key is left out, which happens when the facade finds no
            // selected language.
            if (cultureInfo != null)
                parameter.Add(ParameterLanguageCode, cultureInfo.Name);

            var result = await InternetHelper.GetRequest(RemoteHostSetting.Resolve(Api), parameter, 15000);
            
            // Only the response "true" (any casing) records the tag; "false" leaves it unrecorded,
            // so it is sent again next time. Any other text is treated like "false".
            bool confirmed;
            if (!string.IsNullOrEmpty(result) && bool.TryParse(result, out confirmed) && confirmed)
                TrackPromoTag(appInformation);
        }

        private static bool IsPromoTagTracked(AppInformation appInformation)
        {
            var tracks = LoadTracks(appInformation);
            // Matching is exact and case-sensitive against whole lines, so a tag stored as promo
            // and checked as Promo counts as untracked.
            if (tracks.Count > 0 && tracks.Contains(appInformation.PromoTag))
                    return true;
            return false;
        }

        private static void TrackPromoTag(AppInformation appInformation)
        {
            // Checks the file again so the same tag is not appended twice.
            if (!IsPromoTagTracked(appInformation))
            {
                var path = GetTrackFilePath(appInformation);
                // With no app data path nothing is written, so the tag is requested again on every
                // call.
                if (!string.IsNullOrEmpty(path))
                    File.AppendAllLines(path, new List<string>{appInformation.PromoTag});   
            }
        }

        private static List<string> LoadTracks(AppInformation appInformation)
        {
            var list = new List<string>();

            var path = GetTrackFilePath(appInformation);
            
            // An empty path or a missing file gives an empty list, meaning no tag is tracked yet.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                list = new List<string>(File.ReadAllLines(path));
            
            return list;
        }

        private static string GetTrackFilePath(AppInformation appInformation)
        {
            var path = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
            if (!string.IsNullOrEmpty(path))
            {
                // For example, an app data path of C:\Data\App gives C:\Data\App\info.file.
                return Path.Combine(path, "info.file");
            }

            return string.Empty;
        }
    }
}
