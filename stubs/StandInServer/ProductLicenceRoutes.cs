// Product licence server (PrinoTia, /v1/productlicenses): licence server: always refuses. No licence key is
// accepted. (PrinoTia's e-mail registration on the same host is EmailRegistrationRoutes.cs.)
using System.Net;

namespace StandInServer
{
    /// <summary>
    /// /v1/productlicenses/... (406).
    /// </summary>
    public sealed class ProductLicenceRoutes : IRouteGroup
    {
        public bool TryHandle(HttpListenerContext context, Server server)
        {
            if (!context.Request.Url.AbsolutePath.StartsWith("/v1/productlicenses"))
                return false;

            Server.Reply(context, 406, Refusal(406, "Licence key not accepted."));
            return true;
        }

        private static string Refusal(int code, string message)
            => $"{{\"meta\":{{\"status\":false,\"error\":{{\"code\":{code},\"message\":\"{message}\",\"customerMessage\":\"{message}\"}}}},\"data\":[]}}";
    }
}
