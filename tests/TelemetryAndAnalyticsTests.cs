/*
 * Tests the DrabeRex telemetry and SollaVan analytics facades against the StandIn server, which
 * appends each received event to a shared file as one JSON object per line. TelemetryFixture
 * composes both static facades once for the test class, using two AppInformation objects that
 * share a company name, so one app-data folder holds both and Dispose deletes it. Tests tag their
 * events with a fresh GUID label and find them again through Received, because other tests write
 * to the same file. One test builds its own TelemetryManager over temporary storage to check
 * queueing while offline, and another answers with an HTML 503 page from an HttpListener.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using AbLanguage;
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin;
using CytaLin.Commons.Enumerations;
using DrabeRex;
using DrabeRex.Model.Telemetry;
using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Local;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote;
using DrabeRex.Model.Telemetry.Remote.Enums;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using SollaVan;
using StandInServer;

using Xunit;

namespace Tests
{
    /// <summary>
    /// Composes the static telemetry and analytics facades once, as MinoDor does at start-up, against the stand-in.
    /// </summary>
    public sealed class TelemetryFixture : IDisposable
    {
        /// <summary>
        /// Two separate objects, so the promo-tag change made by the analytics test does not alter
        /// the app the telemetry events report.
        /// </summary>
        public AppInformation App { get; } = NewApp();
        public AppInformation AnalyticsApp { get; } = NewApp();

        public TelemetryFixture()
        {
            _ = StandIn.Server;
            // Sharing the company name puts both apps' data under one company folder, which
            // Dispose removes.
            AnalyticsApp.CompanyName = App.CompanyName;
            var log = new Log(App, "1", CytaLinLevel.Info,
                Path.Combine(ApplicationPathHelper.GetCompanyLocalAppDataPath(App.CompanyName), "test.log"), loggerName: "telemetry-tests");
            DrabeRexFacade.Compose(App, CultureInfo.GetCultureInfo("en-US"), 100, log);
            SollaVanFacade.Compose(AnalyticsApp, "user@example.org", null, new Language(null, log), log);
        }

        private static AppInformation NewApp() => new AppInformation
        {
            AppId = 42, AppName = "ElatTest", Version = 1.5, PromoTag = "elat-known-tag", Purpose = Purpose.Shareware,
            CompanyName = "elat-test-" + Guid.NewGuid().ToString("N")
        };

        public void Dispose()
        {
            // An IOException during cleanup is swallowed so it does not fail the test class.
            try { Directory.Delete(ApplicationPathHelper.GetCompanyLocalAppDataPath(App.CompanyName), true); } catch (IOException) { }
        }
    }

    public class TelemetryAndAnalyticsTests : IClassFixture<TelemetryFixture>
    {
        private readonly TelemetryFixture _fixture;

        public TelemetryAndAnalyticsTests(TelemetryFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Returns an empty list until the server has written its file; the null-conditional access
        /// skips lines that lack an event_label.
        /// </summary>
        private static List<JsonNode> Received(string label)
        {
            var file = Path.Combine(StandIn.Server.DataFolder, TelemetryRoutes.ReceivedFile);
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(l => JsonNode.Parse(l)).Where(n => n?["event_label"]?.ToString() == label).ToList()
                : new List<JsonNode>();
        }

        [Fact]
        public void SendEventTelemetry_TheServerStoresTheEventWithItsFields()
        {
            Assert.True(DrabeRexFacade.IsComposed);
            var label = Guid.NewGuid().ToString("N");

            // Sent at once; the stored event is expected to carry the fixture app's id 42, version
            // 1.5, promo tag and purpose, plus the given value 2.5.
            Assert.Equal(TelemetrySendStatus.Ok, DrabeRexFacade.SendEventTelemetry("tests", "send_now", label, 2.5));

            var stored = Received(label).Single();
            Assert.Equal("Event", stored["telemetry_type"].ToString());
            Assert.Equal("send_now", stored["event_action"].ToString());
            Assert.Equal("42", stored["app_id"].ToString());
            Assert.Equal("2.5", stored["event_value"].ToString());
            Assert.Equal("1.5", stored["app_version"].ToString());
            Assert.Equal("elat-known-tag", stored["app_promo_tag"].ToString());
            Assert.Equal("Shareware", stored["app_purpose"].ToString());
            Assert.True(Guid.TryParse(stored["u_uuid"].ToString(), out _));
            Assert.False(string.IsNullOrEmpty(stored["session_id"]?.ToString()));
        }

        [Fact]
        public void QueuedEvents_ForcedUpload_SendsBothAndEmptiesTheStore()
        {
            var first = Guid.NewGuid().ToString("N");
            var second = Guid.NewGuid().ToString("N");
            DrabeRexFacade.AddLocalEventTelemetry("tests", "queued", first);
            DrabeRexFacade.AddLocalEventTelemetry("tests", "queued", second, eventNonInteraction: true);
            // Both events wait in the local store until the forced upload sends them.
            Assert.Equal(2, DrabeRexFacade.GetTelemetryEntryCount());

            Assert.Equal(TelemetrySendStatus.Ok, DrabeRexFacade.SendLocalTelemetry(true));

            Assert.Equal(0, DrabeRexFacade.GetTelemetryEntryCount());
            // Only the second event was queued with eventNonInteraction set, so it alone is
            // expected to report true.
            Assert.Equal("false", Received(first).Single()["event_non_interaction"].ToString());
            Assert.Equal("true", Received(second).Single()["event_non_interaction"].ToString());
        }

        [Fact]
        public void ServerUnreachable_EventsStayQueuedForTheNextUpload()
        {
            using var temp = new TempFolder();
            // Each manager keeps its local store in the same temp folder, apart from the fixture's
            // queue, so a second manager sees what the first one queued.
            TelemetryManager Manager(string host) => new TelemetryManager(
                new RemoteTelemetryService(new RemoteTelemetryEndpoint(_fixture.App, host, "token"), null),
                new LocalTelemetryService(new LocalTelemetryEndpoint(temp.Path), null),
                new LocalRegistrationService(new LocalRegistrationEndpoint(temp.Path), new RegistrationTimeProvider()),
                100, null);
            var label = Guid.NewGuid().ToString("N");
            // Loopback port 1 is expected to refuse the connection.
            var offline = Manager("http://127.0.0.1:1/v1");
            offline.AddLocalTelemetryDataPoint(new TelemetryEventDataPoint(TelemetryType.Event, "tests", "offline", 42,
                label, 0, DateTime.Now, "1.5", null, null, null, false));

            // The failed forced send keeps the entry and leads to a next-upload time, which blocks
            // the following unforced send.
            Assert.Equal(TelemetrySendStatus.GeneralServerError, offline.SendLocalTelemetry(true));
            Assert.Equal(1, offline.GetTelemetryEntryCount());
            Assert.Equal(TelemetrySendStatus.BlockedByNextUploadDateTime, offline.SendLocalTelemetry());

            // The new manager reads the entry the offline one left and sends it to the server.
            var online = Manager(RemoteHostSetting.Resolve("https://telemetry.example/v1"));
            Assert.Equal(TelemetrySendStatus.Ok, online.SendLocalTelemetry(true));
            Assert.Single(Received(label));
            Assert.Equal(0, online.GetTelemetryEntryCount());
        }

        [Fact]
        public void ServerAnswersWithAnHtmlPage_TheStatusIsStillMapped()
        {
            // Binding to port 0 gets a free port; the probe is stopped so the HttpListener can
            // take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(host);
            listener.Start();
            // Answers exactly one request with status 503 and an HTML body instead of JSON.
            var reply = Task.Run(() =>
            {
                var context = listener.GetContext();
                var page = Encoding.UTF8.GetBytes("<html><body>Down for maintenance</body></html>");
                context.Response.StatusCode = 503;
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            });
            var service = new RemoteTelemetryService(new RemoteTelemetryEndpoint(_fixture.App, host + "v1", "token"), null);

            var response = service.SendSingleTelemetry(new TelemetryEventDataPoint(TelemetryType.Event, "tests", "maintenance", 42,
                "html", 0, DateTime.Now, "1.5", null, null, null, false));

            Assert.Equal(TelemetrySendStatus.ServerMaintenance, response.TelemetrySendStatus);
            // Waiting on the reply task also rethrows any exception from the listener.
            reply.Wait();
        }

        [Fact]
        public async Task TrackPromoTag_AKnownTagIsWrittenToInfoFile_AnUnknownOneIsNot()
        {
            var infoFile = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(_fixture.AnalyticsApp), "info.file");

            // The first call tracks the known tag; the second runs after the tag is changed to an
            // unknown one, and the info file is expected to hold only the known tag.
            await SollaVanFacade.TrackPromoTag();
            _fixture.AnalyticsApp.PromoTag = "elat-unknown-tag";
            await SollaVanFacade.TrackPromoTag();

            Assert.Equal(new[] { "elat-known-tag" }, File.ReadAllLines(infoFile));
        }
    }
}
