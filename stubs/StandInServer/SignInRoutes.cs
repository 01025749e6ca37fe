// Sign-in (login-api identity service): plain stand-in, not the real identity service. Availability answers 200;
// the token endpoint takes the password grant for the users in Data/SignIn.users.json ([{"username","password"}])
// and the refresh grant for refresh tokens it issued; revocation forgets the token. Tokens live in memory only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace StandInServer
{
    /// <summary>
    /// GET /checkAvailability, POST /connect/token (form, "Authorization: Basic" client), POST /connect/revocation.
    /// </summary>
    public sealed class SignInRoutes : IRouteGroup
    {
        private const int _expiresIn = 3600;
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();

        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (path == "/checkAvailability")
            {
                Server.Reply(context, 200, "OK", "text/plain");
                return true;
            }

            if (request.HttpMethod != "POST" || (path != "/connect/token" && path != "/connect/revocation"))
                return false;

            var form = Server.ParseForm(Server.ReadBody(request));
            // Only the Basic scheme is checked, and any client credentials after it are accepted.
            // An OAuth 2.0 token endpoint authenticates the client and answers invalid_client to
            // wrong credentials.
            if (request.Headers["Authorization"]?.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) != true)
            {
                Server.Reply(context, 401, "{\"error\":\"invalid_client\"}");
                return true;
            }

            if (path == "/connect/revocation")
            {
                _refreshTokens.TryRemove(Field(form, "token"), out _);
                Server.Reply(context, 200, string.Empty);
                return true;
            }

            string user = null;
            switch (Field(form, "grant_type"))
            {
                case "password":
                    var users = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataFolder, "SignIn.users.json"))).AsArray();
                    if (users.Any(u => (string)u["username"] == Field(form, "username") && (string)u["password"] == Field(form, "password")))
                        user = Field(form, "username");
                    break;
                case "refresh_token":
                    _refreshTokens.TryRemove(Field(form, "refresh_token"), out user);
                    break;
            }

            if (user == null)
            {
                Server.Reply(context, 400, "{\"error\":\"invalid_grant\"}");
                return true;
            }

            var refreshToken = Guid.NewGuid().ToString("N");
            _refreshTokens[refreshToken] = user;
            var body = new JsonObject
            {
                ["access_token"] = Guid.NewGuid().ToString("N"),
                ["token_type"] = "Bearer",
                ["expires_in"] = _expiresIn,
                ["refresh_token"] = refreshToken
            };
            Server.Reply(context, 200, body.ToJsonString());
            return true;
        }

        private static string Field(Dictionary<string, string> form, string name) => form.TryGetValue(name, out var value) ? value : string.Empty;
    }
}
