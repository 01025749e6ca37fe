// Registration and product licence server (PrinoTia): licence server: always refuses. No address is ever confirmed,
// no activation e-mail is sent and no licence key is accepted.
using System.Net;
using System.Text.RegularExpressions;

namespace StandInServer
{
    /// <summary>
    /// GET /v1/newslettersubscribers/{email}/enabled (404), POST /v1/registrations (403), /v1/productlicenses/... (406).
    /// </summary>
    public sealed class RegistrationLicenceRoutes : IRouteGroup
    {
        private static readonly Regex _newsletter = new Regex("^/v1/newslettersubscribers/[^/]+/enabled$");

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && _newsletter.IsMatch(path))
                Server.Reply(context, 404, Refusal(404, "Address not confirmed."));
            else if (request.HttpMethod == "POST" && path == "/v1/registrations")
                Server.Reply(context, 403, Refusal(1, "Registration refused."));
            else if (path.StartsWith("/v1/productlicenses"))
                Server.Reply(context, 406, Refusal(406, "Licence key not accepted."));
            else
                return false;

            return true;
        }

        private static string Refusal(int code, string message)
            => $"{{\"meta\":{{\"status\":false,\"error\":{{\"code\":{code},\"message\":\"{message}\",\"customerMessage\":\"{message}\"}}}},\"data\":[]}}";
    }
}
