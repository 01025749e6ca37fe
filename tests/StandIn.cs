using System;
using System.Configuration;

using StandInServer;

namespace Tests
{
    /// <summary>
    /// One stand-in server for the test run, on the loopback port that App.config points every remote host at.
    /// </summary>
    public static class StandIn
    {
        private static readonly Lazy<Server> LazyServer = new Lazy<Server>(() =>
        {
            var server = new Server(new Uri(ConfigurationManager.AppSettings["status.example"]).Port);
            server.Start();
            return server;
        });

        /// <summary>The running server (started on first use).</summary>
        public static Server Server => LazyServer.Value;
    }
}
