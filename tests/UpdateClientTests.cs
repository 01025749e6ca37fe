/*
 * Tests the update client against the manifest and payload in StandIn.Server.DataFolder. Each test
 * swaps in a manifest offering version 2.0 and restores the shipped one on dispose. The tests
 * cover the version comparison, an unreachable host and a full download into a temp folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using AbUpdate;
using AbUpdate.Model;
using AbUpdate.Model.Enums;
using AbUpdate.Model.Models;
using AbUpdate.Model.Remote;

using AlbeLix.Models;

using Xunit;

namespace Tests
{
    public class UpdateClientTests : IDisposable
    {
        // The shipped manifest offers nothing (its version is the program's own); these tests offer 2.0 themselves.
        private static readonly string ManifestFile = Path.Combine(StandIn.Server.DataFolder, "Update.json");
        /// <summary>
        /// Field initializers run before the constructor body, so this copy is taken before the
        /// manifest is overwritten.
        /// </summary>
        private readonly string _shippedManifest = File.ReadAllText(ManifestFile);

        public UpdateClientTests() =>
            File.WriteAllText(ManifestFile, "{\"version\": 2.0, \"updateType\": \"Automatic\", \"payload\": \"Update.zip\"}");

        /// <summary>
        /// Puts the shipped manifest back so later tests see the server as it ships.
        /// </summary>
        public void Dispose() => File.WriteAllText(ManifestFile, _shippedManifest);

        private static AppInformation App(double version) => new AppInformation { AppId = 42, AppName = "EasyLineArt", Version = version };

        // Built as AbstractApplication.CheckForUpdate builds it, with the host from the setting.
        private static AbUpdateManager Manager(AppInformation app, string downloadDirectory)
        {
            // Reads StandIn.Server so that its initialization runs before the endpoint is built
            // and any request is sent.
            _ = StandIn.Server;
            return new AbUpdateManager(null, new RemoteUpdateService(null,
                new RemoteUpdateEndpoint(app, null, AbUpdateFacade.RemoteUpdateHost, AbUpdateFacade.UpdateToken), downloadDirectory));
        }

        [Fact]
        public async Task CheckForUpdate_NewerOnServer_IsAvailable_SameVersion_IsNot()
        {
            using var temp = new TempFolder();
            // The server offers 2.0, so 1.5 must see an update and 2.0 must not, because the
            // versions are equal.
            var older = await Manager(App(1.5), temp.Path).CheckForUpdateAsync(App(1.5), new CultureInfo("de-DE"), false);
            var same = await Manager(App(2.0), temp.Path).CheckForUpdateAsync(App(2.0), new CultureInfo("de-DE"), false);

            Assert.True(older.IsUpdateAvailable);
            Assert.Equal(2.0, older.UpdateVersion);
            Assert.Equal(UpdateType.Automatic, older.UpdateType);
            Assert.NotNull(older.UpdateUri);
            Assert.False(same.IsUpdateAvailable);
        }

        [Fact]
        public async Task CheckForUpdate_ServerUnreachable_Fails_RatherThanReportingNoUpdate()
        {
            using var temp = new TempFolder();
            // Port 1 on loopback is used as a host with no listener, so the request should fail to
            // connect.
            var manager = new AbUpdateManager(null, new RemoteUpdateService(null,
                new RemoteUpdateEndpoint(App(1.5), null, "http://127.0.0.1:1", AbUpdateFacade.UpdateToken), temp.Path));

            // A failed request must surface as an exception rather than as an unavailable update.
            await Assert.ThrowsAsync<HttpRequestException>(() => manager.CheckForUpdateAsync(App(1.5), new CultureInfo("de-DE"), false));
        }

        [Fact]
        public async Task RetrieveUpdate_WritesTheZipIntoTheDownloadFolder_AndEndsCompleted()
        {
            using var temp = new TempFolder();
            var download = Path.Combine(temp.Path, "Download");
            Directory.CreateDirectory(download);
            // A leftover partial file from an older version; the single-file assertion below
            // requires that it is gone after retrieval.
            File.WriteAllText(Path.Combine(download, "EasyLineArt_1.9.part"), "stale");
            var app = App(1.0);
            var states = new List<UpdateDownloadProgress>();

            await Manager(app, download).RetrieveUpdateAsync(app, CultureInfo.InvariantCulture, false, states.Add);

            Assert.Equal(UpdateDownloadState.Completed, states.Last().UpdateDownloadState);
            Assert.Contains(states, s => s.UpdateDownloadState == UpdateDownloadState.UpdateDownloaded);
            var progress = states.Last(s => s.UpdateDownloadState == UpdateDownloadState.Downloading);
            // The last Downloading report must show the whole size received.
            Assert.Equal(progress.DownloadSize, progress.DownloadProgress);
            var file = Assert.Single(Directory.GetFiles(download));
            // The name is built from the app name and the offered version, with 2.0 written as 2.
            Assert.Equal("EasyLineArt_2.zip", Path.GetFileName(file));
            // The saved file must match the served Update.zip byte for byte, the payload the
            // manifest names.
            Assert.Equal(File.ReadAllBytes(Path.Combine(StandIn.Server.DataFolder, "Update.zip")), File.ReadAllBytes(file));
        }
    }
}
