// Telemetry server: working replacement. Checks the x-abs-hash signature of what it receives and stores each event
// as one JSON line in Data/Telemetry.received.jsonl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
    /// <summary>POST /v1/telemetries: one event as form values, or a batch as a JSON array.</summary>
    public sealed class TelemetryRoutes : IRouteGroup
    {
        public const string ReceivedFile = "Telemetry.received.jsonl";
        private const string Salt = "HASH_SALT_PLACEHOLDER";
        private static readonly object _fileLock = new object();

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var request = context.Request;
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/v1/telemetries")
                return false;

            if (string.IsNullOrEmpty(request.QueryString["access_token"]))
            {
                Server.Reply(context, 403, "{\"meta\":{\"status\":false,\"error\":{\"code\":403,\"message\":\"Unauthorized\"}},\"data\":[]}");
                return true;
            }

            var body = Server.ReadBody(request);
            var events = new List<string>();
            string signed;
            if ((request.ContentType ?? string.Empty).StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
            {
                signed = body;
                if (JsonNode.Parse(body) is JsonArray batch)
                    foreach (var item in batch)
                        events.Add(item?.ToJsonString());
            }
            else
            {
                // The client signs "key=value" pairs joined by commas, in the order it sent them.
                var values = Server.ParseForm(body);
                signed = string.Join(",", values.Select(pair => pair.Key + "=" + pair.Value));
                events.Add(JsonSerializer.Serialize(values));
            }

            if (!string.Equals(Md5(signed + Salt), request.Headers["x-abs-hash"], StringComparison.Ordinal))
            {
                Server.Reply(context, 400, "{\"meta\":{\"status\":false,\"error\":{\"code\":400,\"message\":\"Invalid hash\"}},\"data\":[]}");
                return true;
            }

            lock (_fileLock)
                File.AppendAllLines(Path.Combine(server.DataFolder, ReceivedFile), events);
            Server.Reply(context, 201, "{\"meta\":{\"status\":true},\"data\":[]}");
            return true;
        }

        private static string Md5(string text)
        {
            using var md5 = MD5.Create();
            var builder = new StringBuilder();
            foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
