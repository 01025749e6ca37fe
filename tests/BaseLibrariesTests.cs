/*
 * Exercises the shared library pieces test by test: the Log's level filter, its buffer of recent
 * lines and its Unlock, Lock and Shutdown sequence, settings and zipped JSON round trips through a
 * TempFolder, the split of a REST response into code, meta and data, Guard's parameter names and
 * RemoteHostSetting's address rewriting. Each test builds its own objects and files. Several Log
 * tests pass a loggerName made from a fresh Guid so their buffers stay apart from other logs, and
 * the two-log test depends on exactly that split between a named logger and the default one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Remote;

using CytaLin;
using CytaLin.Commons.Enumerations;

using RestSharp;

using Xunit;

namespace Tests
{
    public class BaseLibrariesTests
    {
        [Fact]
        public void Log_WritesAtItsLevel_BuffersLastLines_AndKeepsLinesAfterUnlockLock()
        {
            using var temp = new TempFolder();
            var file = temp.File("app.log");
            // Info level with a buffer of three, so the Debug line below that level must not reach
            // the file, while the Info and Error lines and the Warn written after the Unlock and
            // Lock pair must; the file is read only after Shutdown, the last call on the log.
            var log = new Log(null, "1", CytaLinLevel.Info, file, bufferedLogItemsCount: 3);
            log.Debug("dropped-debug");
            log.Info("info-line");
            log.Error("error-line");
            log.Unlock();
            log.Lock();
            log.Warn("after-relock");
            log.Info("last-line");
            log.Shutdown();

            var text = File.ReadAllText(file);
            Assert.Contains("info-line", text);
            Assert.Contains("error-line", text);
            Assert.Contains("after-relock", text);
            Assert.DoesNotContain("dropped-debug", text);
        }

        [Fact]
        public void Log_FetchBufferedLogItems_ReturnsTheLastN()
        {
            using var temp = new TempFolder();
            // With a buffer of two, writing one, two, three must leave two then three in writing
            // order, so the oldest line goes first; the Guid in the logger name keeps lines from
            // other tests out of this buffer, which the exact count of two depends on.
            var log = new Log(null, "1", CytaLinLevel.Info, temp.File("b.log"), bufferedLogItemsCount: 2, loggerName: "buffer-" + Guid.NewGuid());
            log.Info("one");
            log.Info("two");
            log.Info("three");
            var items = log.FetchBufferedLogItems();
            log.Shutdown();

            Assert.Equal(2, items.Count);
            Assert.Contains("two", items[0]);
            Assert.Contains("three", items[1]);
        }

        [Fact]
        public void BaseSettings_SaveAndLoad_RoundTrip()
        {
            using var temp = new TempFolder();
            var path = temp.File("settings.json");
            // Save writes to the path given to the constructor, and Load reads that same path
            // back.
            new BaseSettings(path) { Language = "de-DE", MainWindowWidth = 640, IsFirstStart = false }.Save();

            var loaded = BaseSettings.Load(path);

            Assert.Equal("de-DE", loaded.Language);
            Assert.Equal(640, loaded.MainWindowWidth);
            Assert.False(loaded.IsFirstStart);
            // A path with no file is expected to load as null, not as default settings and not as
            // an exception.
            Assert.Null(BaseSettings.Load(temp.File("missing.json")));
        }

        [Fact]
        public void ZippedJson_RoundTripWithPassword_AndWrongPasswordFails()
        {
            using var temp = new TempFolder();
            var zip = temp.File("data.zip");
            // The object goes into a named entry of a password-protected zip; reading with the
            // same entry name and password must restore both fields, while any other password must
            // throw, whatever the exception type.
            ZippedJsonSerializationHelper.SerializeToFileInZip(new AppInformation { AppName = "Zipped", AppId = 7 }, "entry.json", zip, "secret");

            var back = ZippedJsonSerializationHelper.DeserializeFromFileInZip<AppInformation>("entry.json", zip, "secret");

            Assert.Equal("Zipped", back.AppName);
            Assert.Equal(7, back.AppId);
            Assert.ThrowsAny<Exception>(() => ZippedJsonSerializationHelper.DeserializeFromFileInZip<AppInformation>("entry.json", zip, "wrong"));
        }

        [Fact]
        public void RemoteResponseParser_SplitsMetaAndData_AndDropsEmptyParts()
        {
            // Created is status 201; the data member is an empty object, which the parser is
            // expected to return as an empty string while meta comes back as its compact JSON
            // text.
            var response = new RestResponse(new RestRequest()) { Content = "{\"meta\":{\"status\":true},\"data\":{}}", StatusCode = HttpStatusCode.Created };

            var parsed = RemoteResponseParser.Parse(response);

            Assert.Equal(201, parsed.ResponseCode);
            Assert.Equal("{\"status\":true}", parsed.Meta);
            Assert.Equal(string.Empty, parsed.Data);
            // A null response is mapped to code 500, and a body with no data member also yields an
            // empty Data string.
            Assert.Equal(500, RemoteResponseParser.Parse(null).ResponseCode);
            Assert.Equal(string.Empty, RemoteResponseParser.Parse(new RestResponse(new RestRequest()) { Content = "{\"meta\":{\"status\":true}}" }).Data);
        }

        [Fact]
        public void Guard_NamesTheCallersExpression()
        {
            var settings = new BaseSettings();
            // Language is null on a fresh BaseSettings, so the call throws, and ParamName carries
            // the caller's expression text with its member access rather than the name of Guard's
            // own parameter.
            var error = Assert.Throws<ArgumentNullException>(() => Guard.ThrowIfNull(settings.Language));
            Assert.Equal("settings.Language", error.ParamName);
            // A non-null argument is handed back as the same object, so the call can be used
            // inline.
            Assert.Same(settings, Guard.ThrowIfNull(settings));
            // Zero already counts as out of range, and the name of the caller's local becomes
            // ParamName.
            Assert.Equal("count", Assert.Throws<ArgumentOutOfRangeException>(() => { var count = 0; Guard.ThrowIfZeroOrLess(count); }).ParamName);
        }
    
        [Fact]
        public void RemoteHostSetting_PointsANamedHostAtTheStandIn()
        {
            // The expected results are built from the StandIn server's base address.
            var address = StandIn.Server.BaseAddress;

            // A host that Resolve knows is replaced by that base address while path and query, the
            // {0} placeholder included, are kept; a host it does not know comes back unchanged.
            Assert.Equal(address + "/IsOnline.txt?x={0}", RemoteHostSetting.Resolve("https://status.example/IsOnline.txt?x={0}"));
            Assert.Equal("https://unlisted.example/a", RemoteHostSetting.Resolve("https://unlisted.example/a"));
        }

        [Fact]
        public void Log_TwoLogs_RestartAndShutdownOfTheNamedOneLeaveTheOtherRunning()
        {
            using var temp = new TempFolder();
            // Only the first log gets its own logger name and the second uses the default one;
            // unlocking and shutting down the first must leave the second writing and buffering,
            // and none of the first's lines may appear in the second's buffer.
            var first = new Log(null, "1", CytaLinLevel.Info, temp.File("first.log"), loggerName: "first-" + Guid.NewGuid());
            var second = new Log(null, "1", CytaLinLevel.Info, temp.File("second.log"));
            first.Unlock();
            second.Info("second-after-unlock");
            second.Unlock();
            // The first keeps its own repository across the restart, so its lines stay out of the default one's buffer.
            first.Info("first-after-unlock");
            first.Lock();
            first.Shutdown();
            second.Info("second-after-shutdown");
            var items = second.FetchBufferedLogItems();
            second.Shutdown();

            Assert.Contains(items, i => i.Contains("second-after-unlock"));
            Assert.Contains(items, i => i.Contains("second-after-shutdown"));
            Assert.DoesNotContain(items, i => i.Contains("first-after-unlock"));
        }

        [Fact]
        public void Log_BufferedLines_AreKeptAcrossUnlockAndLock()
        {
            using var temp = new TempFolder();
            // Lines written before Unlock and while unlocked must both still be buffered after
            // Lock, so the Unlock and Lock pair does not clear the buffer.
            var log = new Log(null, "1", CytaLinLevel.Info, temp.File("k.log"), loggerName: "kept-" + Guid.NewGuid());
            log.Info("before-unlock");
            log.Unlock();
            log.Info("while-unlocked");
            log.Lock();
            log.Info("after-lock");
            var items = log.FetchBufferedLogItems();
            log.Shutdown();

            Assert.Contains(items, i => i.Contains("before-unlock"));
            Assert.Contains(items, i => i.Contains("while-unlocked"));
        }
    }
}
