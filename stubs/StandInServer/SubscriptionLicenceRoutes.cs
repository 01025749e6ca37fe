// Subscription licence server (CynoRia, program-api): licence server, always refuses. No subscription is ever
// reported active.
using System.Net;

namespace StandInServer
{
    /// <summary>
    /// GET /v1/subscriptionlicenses/{appId} with "Authorization: Bearer &lt;access token&gt;": 401 without a token,
    /// otherwise 404 {"error":"no_active_subscription"}. A granted licence would be {"active","licenseExp","nextRenewal"}.
    /// </summary>
    public sealed class SubscriptionLicenceRoutes : IRouteGroup
    {
        public bool TryHandle(HttpListenerContext context, Server server)
        {
            if (!context.Request.Url.AbsolutePath.StartsWith("/v1/subscriptionlicenses/"))
                return false;

            if (context.Request.Headers["Authorization"]?.StartsWith("Bearer ") != true)
                Server.Reply(context, 401, "{\"error\":\"invalid_token\"}");
            else
                Server.Reply(context, 404, "{\"error\":\"no_active_subscription\"}");
            return true;
        }
    }
}
