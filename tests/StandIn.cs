using System;
using System.Configuration;
using System.Runtime.CompilerServices;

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

        /// <summary>
        /// Reads appSettings once when the test assembly loads: under Mono, first reads from several threads at once can
        /// leave the process with empty settings.
        /// </summary>
        [ModuleInitializer]
        internal static void ReadSettings() => _ = ConfigurationManager.AppSettings.Count;
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Marks a module initializer (not part of .NET Framework 4.8).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
