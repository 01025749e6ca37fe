// Update server (working replacement): answers the update manifest from Data/Update.json, "available" only when that
// version is newer than the one asked about, and serves the payload (a zip of the complete program folder). As
// shipped the manifest holds the program's own version, so it offers nothing; Data/Update.zip is a placeholder.
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

namespace StandInServer
{
    /// <summary>
    /// GET /v1/updates/{appId}?version=1.0 (manifest) and GET /v1/updates/{appId}/payload (the zip).
    /// </summary>
    public sealed class UpdateRoutes : IRouteGroup
    {
        private const string Prefix = "/v1/updates/";

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (context.Request.HttpMethod != "GET" || !path.StartsWith(Prefix))
                return false;

            var manifest = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataFolder, "Update.json")));
            if (path.EndsWith("/payload"))
            {
                Server.Reply(context, 200, File.ReadAllBytes(Path.Combine(server.DataFolder, (string)manifest["payload"])), "application/zip");
                return true;
            }

            if (!double.TryParse(context.Request.QueryString["version"], NumberStyles.Float, CultureInfo.InvariantCulture, out var asked))
            {
                Server.Reply(context, 400, "{\"meta\":{\"status\":false},\"data\":[]}");
                return true;
            }

            var version = (double)manifest["version"];
            var data = new JsonObject
            {
                ["isUpdateAvailable"] = version > asked,
                ["updateVersion"] = version,
                ["updateType"] = (string)manifest["updateType"],
                ["updateUri"] = server.BaseAddress + path + "/payload"
            };
            Server.Reply(context, 200, new JsonObject { ["meta"] = new JsonObject { ["status"] = true }, ["data"] = data }.ToJsonString());
            return true;
        }
    }
}
