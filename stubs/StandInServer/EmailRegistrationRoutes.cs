// E-mail registration (PrinoTia's registration service on licensing.example/v1, the free sign-up, not a licence):
// plain stand-in. A registration records the address and "sends" the activation e-mail: its link is printed and
// appended to Data/EmailRegistration.received.txt ("<address> <link>"). Once the link has been opened, the address
// is answered as enabled. Addresses live in memory only.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
    /// <summary>
    /// POST /v1/registrations (form with user_email and language; 201, 400 without an address),
    /// GET /v1/newslettersubscribers/{email}/enabled (200 enabled true once confirmed, false while waiting; 404 unknown),
    /// both 403 without access_token; GET /v1/registrations/activate/{token}, the activation link.
    /// </summary>
    public sealed class EmailRegistrationRoutes : IRouteGroup
    {
        public const string ReceivedFile = "EmailRegistration.received.txt";
        private const string ActivationRoute = "/v1/registrations/activate/";
        private static readonly Regex _newsletter = new Regex("^/v1/newslettersubscribers/([^/]+)/enabled$");
        private static readonly object _fileLock = new object();
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, bool> _confirmed = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var newsletter = _newsletter.Match(path);
            var isRegistration = request.HttpMethod == "POST" && path == "/v1/registrations";
            if (request.HttpMethod == "GET" && path.StartsWith(ActivationRoute))
            {
                var email = _tokens.FirstOrDefault(pair => pair.Value == path.Substring(ActivationRoute.Length)).Key;
                if (email != null)
                    _confirmed[email] = true;
                Server.Reply(context, email != null ? 200 : 404, email != null ? $"Address confirmed: {email}" : "Unknown link.", "text/plain");
            }
            else if (!isRegistration && !(request.HttpMethod == "GET" && newsletter.Success))
                return false;
            else if (string.IsNullOrEmpty(request.QueryString["access_token"]))
                Server.Reply(context, 403, Refusal(1, "Unauthorized"));
            else if (isRegistration)
                Register(context, server);
            else
            {
                var email = Uri.UnescapeDataString(newsletter.Groups[1].Value);
                if (_tokens.ContainsKey(email))
                    Server.Reply(context, 200, new JsonObject { ["meta"] = new JsonObject { ["status"] = true }, ["data"] = new JsonObject { ["enabled"] = _confirmed.ContainsKey(email) } }.ToJsonString());
                else
                    Server.Reply(context, 404, Refusal(404, "Address not registered."));
            }

            return true;
        }

        /// <summary>"Sends" the activation e-mail (one link per address) and answers 201 echoing address and language.</summary>
        private void Register(HttpListenerContext context, Server server)
        {
            var form = Server.ParseForm(Server.ReadBody(context.Request));
            form.TryGetValue("user_email", out var email);
            if (string.IsNullOrWhiteSpace(email))
            {
                Server.Reply(context, 400, Refusal(1, "user_email is missing."));
                return;
            }

            var link = server.BaseAddress + ActivationRoute + _tokens.GetOrAdd(email, _ => Guid.NewGuid().ToString("N"));
            Console.WriteLine($"Activation e-mail to {email}: {link}");
            lock (_fileLock)
                File.AppendAllLines(Path.Combine(server.DataFolder, ReceivedFile), new[] { email + " " + link });
            form.TryGetValue("language", out var language);
            var data = new JsonObject { ["UserEmail"] = email, ["Language"] = language ?? string.Empty };
            Server.Reply(context, 201, new JsonObject { ["meta"] = new JsonObject { ["status"] = true }, ["data"] = data }.ToJsonString());
        }

        private static string Refusal(int code, string message)
            => $"{{\"meta\":{{\"status\":false,\"error\":{{\"code\":{code},\"message\":\"{message}\",\"customerMessage\":\"{message}\"}}}},\"data\":[]}}";
    }
}
