/*
 * Exercises MinoDor's pricing lookup, settings export and import, settings-file backup, online
 * serial check and offer links against the StandIn server and temporary folders. App builds a
 * fresh AppInformation on each call with a GUID in its company name, so the per-company app-data
 * folder a test writes to belongs to that test alone and can be deleted in its finally block. The
 * settings round trip calls the helpers in order: CreateZip, CheckMetadata, ExtractZipFile,
 * ReplaceSettings, then CleanUpAfterImport. The nested VersionRule class reaches the settings view
 * model's version rule without running that view model's constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using AlbeLix.Helpers;
using AlbeLix.Models;

using CytaLin;
using CytaLin.Commons.Enumerations;

using MinoDor.Helpers;
using MinoDor.Model;
using MinoDor.Model.Enums;
using MinoDor.Model.LanvenexRegistration;
using MinoDor.Model.Pricing.Remote;
using MinoDor.Model.Pricing.Remote.Enums;
using MinoDor.ViewModel.ViewModels.Settings;

using Xunit;

namespace Tests
{
    public class MinoDorTests
    {
        /// <summary>
        /// AppId defaults to 1001, the id the price and link assertions expect; callers pass 4242
        /// or 7 when they need an id that does not match.
        /// </summary>
        private static AppInformation App(int appId = 1001) => new AppInformation
        {
            AppId = appId, AppName = "EasyLineArt", Version = 2.0, PromoTag = "Spring", CompanyName = "MinoDorTests-" + Guid.NewGuid().ToString("N")
        };

        [Fact]
        public async Task Pricing_ReadsPriceAndActiveOfferFromTheStandIn_UnknownAppIsNotFound()
        {
            // Reading StandIn.Server starts the shared server on first use, before any remote call
            // is made.
            _ = StandIn.Server;
            // The pricing service is initialized with a log before the helpers ask it for prices.
            RemotePricingService.InitializeService(new Log(null, "1", CytaLinLevel.Info, Path.Combine(Path.GetTempPath(), "minodor-tests.log")));
            var price = await DiscountAndUrlHelper.GetPriceInformationAsync(App());
            Assert.Equal(39.99, price.LicenseTypePriceInfo.SubscriptionYearly.EUR);
            Assert.False(price.HasPlusVersion);

            // The first-time trial-over dialog is expected to carry an active 30 percent offer:
            // 39.99 less 30 percent is 27.993, and the price is asserted as 27.99.
            var offer = await DiscountAndUrlHelper.GetOfferPriceInformationAsync(App(), Dialog.TrialOverFirstTime);
            Assert.True(offer.IsOfferActive);
            Assert.Equal(30, offer.Discount);
            Assert.Equal(27.99, offer.LicenseTypePriceInfo.SubscriptionYearly.EUR);
            Assert.Null(await DiscountAndUrlHelper.GetOfferPriceInformationAsync(App(), Dialog.TrialOver));

            // The service itself reports an unknown product as a ProductNotFound status, while the
            // helper on the next line is expected to return null for the same app.
            var unknown = await RemotePricingService.Instance.GetPriceInformationAsync(App(4242));
            Assert.Equal(PriceStatus.ProductNotFound, unknown.Status);
            Assert.Null(await DiscountAndUrlHelper.GetPriceInformationAsync(App(4242)));
        }

        [Fact]
        public async Task SettingsExport_ThenImport_RestoresTheExportedFiles()
        {
            var app = App();
            var settingsFolder = ApplicationPathHelper.GetApplicationLocalAppDataPath(app);
            try
            {
                var settingsFile = Path.Combine(settingsFolder, "Settings.json");
                File.WriteAllText(settingsFile, "{\"Language\":\"de-DE\"}");
                Directory.CreateDirectory(Path.Combine(settingsFolder, "Templates"));
                File.WriteAllText(Path.Combine(settingsFolder, "Templates", "a.json"), "A");
                Directory.CreateDirectory(Path.Combine(settingsFolder, "Templates", "Sub"));
                // Templates is listed with a null file list and Settings.json as a single file;
                // the empty Templates/Sub folder checks that folder entries survive the round
                // trip.
                var configuration = new SettingsExportImportConfiguration(VersionCompatibility.SameMajor,
                    new Dictionary<string, List<string>> { { "Templates", null } }, new List<string> { "Settings.json" });

                using var temp = new TempFolder();
                var zip = temp.File("export.zip");
                Assert.True(await SettingsExportImportHelper.CreateZip(null, app, configuration, zip));

                // The rule compares whole-number parts: 2.0 exported against 2.0 running gives 2
                // == 2, so the metadata check succeeds.
                Func<VersionCompatibility, double, double, bool> sameMajor = (c, exported, running) => (int)exported == (int)running;
                Assert.Equal(MetaDataCheckResult.Success, SettingsExportImportHelper.CheckMetadata(null, app, configuration.VersionCompatibility, sameMajor, zip));
                // App(7) differs from the exporting app in its AppId, so the check returns
                // WrongAppId.
                Assert.Equal(MetaDataCheckResult.WrongAppId, SettingsExportImportHelper.CheckMetadata(null, App(7), configuration.VersionCompatibility, sameMajor, zip));

                // The live settings are changed and one template is deleted, so the later
                // assertions pass only if the import puts the archived contents back.
                File.WriteAllText(settingsFile, "changed");
                File.Delete(Path.Combine(settingsFolder, "Templates", "a.json"));
                var importFolder = Path.Combine(settingsFolder, "SettingsImport");
                // Left by an earlier import that failed: the subfolder's folder entry finds it in place.
                Directory.CreateDirectory(Path.Combine(importFolder, "Templates", "Sub"));
                Assert.True(SettingsExportImportHelper.ExtractZipFile(null, app, zip, importFolder));
                // The metadata entry is expected to be absent from the extracted files.
                Assert.False(File.Exists(Path.Combine(importFolder, "SettingsMetaData.json")));

                // ReplaceSettings copies the import folder over the settings folder;
                // CleanUpAfterImport must come after it, since it removes the import folder.
                SettingsExportImportHelper.ReplaceSettings(importFolder, settingsFolder);
                SettingsExportImportHelper.CleanUpAfterImport(settingsFolder);

                Assert.Equal("{\"Language\":\"de-DE\"}", File.ReadAllText(settingsFile));
                Assert.Equal("A", File.ReadAllText(Path.Combine(settingsFolder, "Templates", "a.json")));
                Assert.False(Directory.Exists(importFolder));
            }
            finally
            {
                // Deletes the whole company folder, which contains the application's settings
                // folder.
                Directory.Delete(ApplicationPathHelper.GetCompanyLocalAppDataPath(app.CompanyName), true);
            }
        }

        [Fact]
        public void InvalidSettingsFile_IsBackedUpBesideIt()
        {
            using var temp = new TempFolder();
            var settingsFile = temp.File("Settings.json");
            File.WriteAllText(settingsFile, "{ not json");

            // The invalid file is expected to be copied to "Settings (1).json" in the same folder,
            // with the original left in place.
            SettingsFileBackupHelper.BackupInvalidSettingsFile(null, settingsFile);

            Assert.Equal("{ not json", File.ReadAllText(temp.File("Settings (1).json")));
            Assert.True(File.Exists(settingsFile));
        }

        [Fact]
        public async Task SerialCheck_RefusedByTheServer_IsNotRegistered()
        {
            _ = StandIn.Server;
            // internal; Mono cannot read MinoDor's friend list (its ThemeInfo attribute is a WPF type), so by reflection
            var check = typeof(LanvenexRegistration).GetMethod("SerialOnlineCheck", BindingFlags.NonPublic | BindingFlags.Static);
            // The static method is invoked with a null target, taking the app name, serial and
            // e-mail, and is expected to yield false for this serial.
            Assert.False(await (Task<bool>)check.Invoke(null, new object[] { "EasyLineArt", "abcd-1234", "user@example.com" }));
        }

        [Fact]
        public void OfferUrl_ExistsForEveryDialog_AndAliasesTakeTheirDialogsLink()
        {
            var app = App();
            foreach (Dialog dialog in Enum.GetValues(typeof(Dialog)))
                Assert.StartsWith("https://go.vendor.example/", DiscountAndUrlHelper.GetOfferUrl(app, dialog));

            // The third argument, 5, ends up as a number in the link's path; the donation dialog
            // is expected to get the full-price link.
            Assert.Equal("https://go.vendor.example/inappadbuyfull/1001/license-within-5/spring", DiscountAndUrlHelper.GetOfferUrl(app, Dialog.DaysLeftDonation, 5));
            Assert.Equal("https://go.vendor.example/inappadbuydiscount/1001/trial-expired-specialoffer/spring", DiscountAndUrlHelper.GetOfferUrl(app, Dialog.TrialOverFirstTime));
            Assert.Equal("https://go.vendor.example/inappadbuyfull/1001/license-expired/spring", DiscountAndUrlHelper.GetOfferUrl(app, Dialog.DaysLeftFunctionUpgrade));
        }

        /// <summary>Reaches the settings view model's version rule; its constructor (never run) needs the WPF application.</summary>
        private sealed class VersionRule : SettingsViewModelBase
        {
            /// <summary>
            /// Only satisfies the compiler; the nulls are never used because no instance is built
            /// through this constructor.
            /// </summary>
            private VersionRule() : base(null, null, null, null, null) { }

            /// <summary>
            /// GetUninitializedObject creates the instance without running any constructor, so the
            /// version check can be called from this subclass without a WPF application.
            /// </summary>
            public static bool Accepts(VersionCompatibility compatibility, double exported, double running)
                => ((VersionRule)FormatterServices.GetUninitializedObject(typeof(VersionRule))).CheckVersionCompatiblity(compatibility, exported, running);
        }

        [Fact]
        public void SettingsImport_SameMajorComparesWholeNumbers_AllAcceptsEveryVersion()
        {
            // SameMajor: 2.4 and 2.6 share the whole number 2, while 1.6 and 2.0 do not; All
            // accepts both older and newer exported versions.
            Assert.True(VersionRule.Accepts(VersionCompatibility.SameMajor, 2.4, 2.6));
            Assert.False(VersionRule.Accepts(VersionCompatibility.SameMajor, 1.6, 2.0));
            Assert.True(VersionRule.Accepts(VersionCompatibility.All, 1.0, 2.0));
            Assert.True(VersionRule.Accepts(VersionCompatibility.All, 3.5, 2.0));
        }

        [Fact]
        public async Task SettingsExport_WritesTheMetadataIntoTheArchive_NotIntoTheWorkingDirectory()
        {
            var app = App();
            // Removes any leftover metadata file from the working directory, so the check after
            // the export proves this export did not write one there.
            File.Delete("SettingsMetaData.json");
            try
            {
                using var temp = new TempFolder();
                var zip = temp.File("export.zip");
                // An empty file list makes the archive hold only the metadata entry.
                Assert.True(await SettingsExportImportHelper.CreateZip(null, app, new SettingsExportImportConfiguration(VersionCompatibility.SameMajor, files: new List<string>()), zip));

                Assert.False(File.Exists("SettingsMetaData.json"));
                using var archive = ZipFile.OpenRead(zip);
                using var reader = new StreamReader(archive.GetEntry("SettingsMetaData.json").Open());
                var metaData = System.Text.Json.JsonSerializer.Deserialize<SettingsExportMetaData>(reader.ReadToEnd());
                // The metadata is expected to carry the exporting app's Version 2.0 and AppId
                // 1001.
                Assert.Equal((2.0, 1001), (metaData.Version, metaData.AppId));
            }
            finally
            {
                Directory.Delete(ApplicationPathHelper.GetCompanyLocalAppDataPath(app.CompanyName), true);
            }
        }
    }
}
