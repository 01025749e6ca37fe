// Stand-in server: one HttpListener on 127.0.0.1 that serves every route group (IRouteGroup) of this assembly.
// It replaces the remote hosts that cannot be had here; each route file says at its top what it replaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// A group of routes; <see cref="TryHandle"/> answers the request and returns true when the route is its own.
    /// </summary>
    public interface IRouteGroup
    {
        bool TryHandle(HttpListenerContext context, Server server);
    }

    /// <summary>
    /// The stand-in server. Start it alone (<c>mono StandInServer.exe PORT</c>) or in-process (<see cref="Start"/>).
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<IRouteGroup> _routes;
        private Thread _thread;

        public int Port { get; }

        /// <summary>The folder holding the data files (users, promo tags, prices, update) and what the server stores.</summary>
        public string DataFolder { get; }

        public string BaseAddress => $"http://127.0.0.1:{Port}";

        public Server(int port, string dataFolder = null)
        {
            Port = port;
            DataFolder = dataFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            _routes = typeof(Server).Assembly.GetTypes()
                .Where(t => typeof(IRouteGroup).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .Select(t => (IRouteGroup)Activator.CreateInstance(t))
                .ToList();
            _listener.Prefixes.Add(BaseAddress + "/");
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                if (!_routes.Any(route => route.TryHandle(context, this)))
                    Reply(context, 404, "{\"meta\":{\"status\":false},\"data\":[]}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { Reply(context, 500, "{\"meta\":{\"status\":false},\"data\":[]}"); } catch (Exception) { }
            }
        }

        public static string ReadBody(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8);
            return reader.ReadToEnd();
        }

        public static void Reply(HttpListenerContext context, int status, string body, string contentType = "application/json")
            => Reply(context, status, Encoding.UTF8.GetBytes(body ?? string.Empty), contentType);

        public static void Reply(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using var server = new Server(port, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine($"Stand-in server on {server.BaseAddress}, data in {server.DataFolder}. Enter ends it.");
            Console.ReadLine();
        }
    }
}
