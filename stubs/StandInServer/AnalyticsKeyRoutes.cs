// Key server (analytics promo-tag check): working replacement. method=isEnabled answers "true" when the affiliate
// (promo tag) is listed in Data/AnalyticsKey.promotags.txt (one tag per line), otherwise "false".
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace StandInServer
{
    /// <summary>GET /index.php?method=isEnabled&amp;...&amp;affiliate=&lt;PromoTag&gt;.</summary>
    public sealed class AnalyticsKeyRoutes : IRouteGroup
    {
        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var request = context.Request;
            if (request.HttpMethod != "GET" || request.Url.AbsolutePath != "/index.php" || request.QueryString["method"] != "isEnabled")
                return false;

            var tag = request.QueryString["affiliate"];
            var known = File.ReadAllLines(Path.Combine(server.DataFolder, "AnalyticsKey.promotags.txt"))
                .Select(line => line.Trim())
                .Any(line => line.Length > 0 && string.Equals(line, tag, StringComparison.Ordinal));
            Server.Reply(context, 200, known ? "true" : "false", "text/plain");
            return true;
        }
    }
}
