// Pricing server (datahub): working replacement. Answers the product prices and the in-app discount offer per app id
// from Data/Pricing.json ({"products":{"<appId>":{...}},"offers":{"<appId>":{...}}}).
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
    /// <summary>GET /v1/products/{appId} and GET /v1/offers/inappadbuydiscount{appId}.</summary>
    public sealed class PricingRoutes : IRouteGroup
    {
        private static readonly Regex _route = new Regex(@"^/v1/(products/|offers/inappadbuydiscount)(\d+)$");

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var match = _route.Match(context.Request.Url.AbsolutePath);
            if (context.Request.HttpMethod != "GET" || !match.Success)
                return false;

            if (string.IsNullOrEmpty(context.Request.QueryString["access_token"]))
            {
                Server.Reply(context, 403, "{\"meta\":{\"status\":false},\"data\":{\"message\":\"Unauthorized\"}}");
                return true;
            }

            var isProduct = match.Groups[1].Value == "products/";
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataFolder, "Pricing.json")));
            var entry = data[isProduct ? "products" : "offers"]?[match.Groups[2].Value];
            if (entry == null)
            {
                Server.Reply(context, 404, "{\"meta\":{\"status\":false},\"data\":{\"message\":\"Not found\"}}");
                return true;
            }

            var body = new JsonObject
            {
                ["meta"] = new JsonObject { ["status"] = true },
                ["data"] = new JsonObject { [isProduct ? "product" : "offer"] = entry.DeepClone() }
            };
            Server.Reply(context, 200, body.ToJsonString());
            return true;
        }
    }
}
