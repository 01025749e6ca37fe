// Online-status files (status host: IsOnline.txt, IsServiceOnline.txt): working replacement serving the text files
// in Data/OnlineStatus/.
using System.IO;
using System.Net;

namespace StandInServer
{
    /// <summary>GET /IsOnline.txt and /IsServiceOnline.txt, answered with the file's text.</summary>
    public sealed class OnlineStatusRoutes : IRouteGroup
    {
        public bool TryHandle(HttpListenerContext context, Server server)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path != "/IsOnline.txt" && path != "/IsServiceOnline.txt")
                return false;

            var file = Path.Combine(server.DataFolder, "OnlineStatus", path.TrimStart('/'));
            Server.Reply(context, 200, File.ReadAllText(file), "text/plain");
            return true;
        }
    }
}
