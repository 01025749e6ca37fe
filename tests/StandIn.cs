using System;
using System.Runtime.CompilerServices;

using AlbeLix.Helpers;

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
            var server = new Server(new Uri(RemoteHostSetting.Resolve("https://status.example/")).Port);
            server.Start();
            return server;
        });

        /// <summary>The running server (started on first use).</summary>
        public static Server Server => LazyServer.Value;

        /// <summary>
        /// Reads the host settings when the test assembly loads, before anything loads System.Web (see RemoteHostSetting).
        /// </summary>
        [ModuleInitializer]
        internal static void ReadSettings() => RemoteHostSetting.Resolve("https://status.example/");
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
