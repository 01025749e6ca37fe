/*
 * Builds a support-page address for a chosen dialog by filling three placeholders of a format
 * string with the lowercased promo tag, the lowercased dialog name and a packed parameter. The
 * parameter is a support object holding the user's email, the product id, an OS category, an
 * edition category and extra key/value strings. It is serialized to JSON, Base64-encoded and then
 * escaped so it can sit inside the address.
 */
using System;
using System.Text.Json;
using AlbeLix.Models;

namespace AlbeLix.Helpers
{
    public static class ApplicationContactHelper
    {
        private static readonly string BaseContactUrl = "https://go.support-portal.example/needhelp/{0}/{1}/{2}";

        public static string GetContactUrl(Dialog dialog, AppInformation appInfo, string userEmail)
        {
            // Enum names are lowercased as they stand, so Dialog.LicenseRegistration becomes
            // "licenseregistration".
            var dialogName = dialog.ToString().ToLower();
            var parameter = GetContactUrlParameters(appInfo, userEmail);
            return string.Format(BaseContactUrl, appInfo.PromoTag.ToLower(), dialogName, parameter);
        }

        private static string GetContactUrlParameters(AppInformation appInformation, string userEmail)
        {
            var supportObject = new SupportObject { Email = userEmail, Product = appInformation.AppId };

            // Windows 8.1 and 8 share one category, and any version not listed here, including
            // newer or unknown ones, falls back to the vista category.
            switch (WindowsVersionHelper.Version)
            {
                case WindowsVersion.Win11:
                    supportObject.Os = OsEnum.windows11;
                    break;
                case WindowsVersion.Win10:
                    supportObject.Os = OsEnum.windows10;
                    break;
                case WindowsVersion.Win81:
                    supportObject.Os = OsEnum.windows8;
                    break;
                case WindowsVersion.Win8:
                    supportObject.Os = OsEnum.windows8;
                    break;
                case WindowsVersion.Win7:
                    supportObject.Os = OsEnum.windows7;
                    break;
                default:
                    supportObject.Os = OsEnum.windowsvista;
                    break;
            }

            switch (appInformation.Purpose)
            {
                // Website builds are reported as the free edition when the tip screen feature is
                // on and as the test edition otherwise; purposes not listed here leave Version as
                // it was.
                case Purpose.Website:
                    if (appInformation.Features.TipScreen)
                        supportObject.Version = VersionEnum.freeversion;
                    else
                        supportObject.Version = VersionEnum.testversion;
                    break;
                case Purpose.Free:
                    supportObject.Version = VersionEnum.freeversion;
                    break;
                case Purpose.Promotion:
                    supportObject.Version = VersionEnum.promoversion;
                    break;
                case Purpose.Shop:
                case Purpose.Default:
                    supportObject.Version = VersionEnum.fullversion;
                    break;
            }

            supportObject.Extras.Add("AppName", appInformation.AppName);
            supportObject.Extras.Add("PromoTag", appInformation.PromoTag);
            supportObject.Extras.Add("WindowsVersion", WindowsVersionHelper.VersionString);
            supportObject.Extras.Add("is64bit", WindowsVersionHelper.Is64bit().ToString());

            var data = JsonSerializer.Serialize(supportObject);
            var base64Data = StringHelper.Base64Encode(data);

            // The Base64 text is escaped so that characters it may contain, such as '/', '+' or
            // '=', cannot split or alter the path segment it is placed in.
            var urlEncodedData = Uri.EscapeDataString(base64Data);
            return urlEncodedData;
        }

        /// <summary>
        /// Member names end up lowercased in the generated address, so renaming a member changes
        /// the page it points to.
        /// </summary>
        public enum Dialog
        {
            AboutUs,
            Registration,
            Settings,
            LicenseRegistration,
            TechSupport
        }
    }
}
