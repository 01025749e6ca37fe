/*
 * Talks to the update server in two steps. GetUpdateInformationAsync sends the app version,
 * language and debug flag to the app's update route and turns the JSON answer into an
 * UpdateCheckResult. DownloadUpdateAsync streams the payload into a part file and renames it only
 * after the stream is fully written. Anyone reading the folder therefore sees either nothing, a
 * part file, or the complete file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using AlbeLix.Models;
using AlbeLix.Models.Remote.Enums;
using AlbeLix.Models.Remote.Models;
using AbUpdate.Model.Models;
using CytaLin.Commons.Interfaces;

namespace AbUpdate.Model.Remote
{
    /// <summary>
    /// Asks the update server about the newest version and downloads an update into the download folder: as "*.part"
    /// while it comes in, renamed to its own name once complete (NordaZa leaves the folder alone while a part file is there).
    /// </summary>
    public class RemoteUpdateService
    {
        /// <summary>
        /// Filled with the app id: AppId 42 gives "v1/updates/42".
        /// </summary>
        private const string RouteUpdate = "v1/updates/{0}";

        private readonly ICytaLin _log;
        private readonly RemoteUpdateEndpoint _endpoint;
        private readonly string _downloadDirectory;
        /// <summary>
        /// Property names match regardless of case, and enums are read from their names, so
        /// "Innosetup" becomes UpdateType.Innosetup.
        /// </summary>
        private readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public RemoteUpdateService(ICytaLin log, RemoteUpdateEndpoint endpoint, string downloadDirectory)
        {
            _log = log;
            _endpoint = endpoint;
            _downloadDirectory = downloadDirectory;
        }

        /// <summary>
        /// Any answer but 200 with data, no answer included, is a failed check and throws.
        /// </summary>
        public async Task<UpdateCheckResult> GetUpdateInformationAsync(AppInformation appInformation, CultureInfo culture, bool isDebug)
        {
            // A null culture sends a null language value.
            var values = new Dictionary<string, string>
            {
                {"version", appInformation.VersionString},
                {"language", culture?.Name},
                {"debug", isDebug ? "true" : "false"}
            };
            var request = new RemoteEndpointRequest(string.Format(RouteUpdate, appInformation.AppId), values);
            var response = await _endpoint.Request(_log, request, RemoteRequestType.Get);

            if (response.ResponseCode != 200 || string.IsNullOrEmpty(response.Data))
            {
                _log?.Warn($"Update check failed ({response.ResponseCode})");
                // RetrieveUpdateAsync catches this exception and reports it as the Failed step.
                throw new HttpRequestException($"Update check failed ({response.ResponseCode})");
            }

            return JsonSerializer.Deserialize<UpdateCheckResult>(response.Data, _jsonSerializerOptions);
        }

        /// <summary>
        /// Clears the download folder, downloads <paramref name="uri"/> and returns the path of the completed file.
        /// </summary>
        public async Task<string> DownloadUpdateAsync(Uri uri, string fileName, Action<long, long> onProgress)
        {
            Directory.CreateDirectory(_downloadDirectory);
            // Only files are deleted, so an earlier part file or payload never mixes with the new
            // download. Subfolders are left in place.
            foreach (var oldFile in Directory.GetFiles(_downloadDirectory))
            {
                File.Delete(oldFile);
            }

            var target = Path.Combine(_downloadDirectory, fileName);
            // Example: "Foo_2.1.zip" becomes "Foo_2.1.part", because only the last extension is
            // replaced.
            var partFile = Path.ChangeExtension(target, ".part");

            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // in 81920-byte chunks instead of being buffered whole.
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                // The size is -1 when the server sends no Content-Length, and onProgress receives
                // it as given.
                var size = response.Content.Headers.ContentLength ?? -1;
                using (var source = await response.Content.ReadAsStreamAsync())
                using (var file = File.Create(partFile))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await file.WriteAsync(buffer, 0, read);
                        received += read;
                        // Called after every chunk with the running total, for example 81920 and
                        // then 163840 for full chunks.
                        onProgress?.Invoke(received, size);
                    }
                }
            }

            // This runs only after the using blocks have closed the file. If the download throws,
            // the part file stays until the next call clears the folder.
            File.Move(partFile, target);
            _log?.Info($"Update downloaded to {target}");
            return target;
        }
    }
}
