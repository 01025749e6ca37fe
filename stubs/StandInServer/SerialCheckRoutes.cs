// Serial-code check of MinoDor's Lanvenex registration (mobile-coupon-manager-api): licence server, always refuses.
using System.Net;

namespace StandInServer
{
    /// <summary>GET /mobile-reg.php?app=&amp;code=&amp;mail= answers {"result":0} for every code.</summary>
    public sealed class SerialCheckRoutes : IRouteGroup
    {
        public bool TryHandle(HttpListenerContext context, Server server)
        {
            if (context.Request.Url.AbsolutePath != "/mobile-reg.php")
                return false;

            Server.Reply(context, 200, "{\"result\":0}");
            return true;
        }
    }
}
