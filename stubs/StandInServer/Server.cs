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

        /// <summary>
        /// Form-urlencoded pairs in the order they were sent. Not System.Web's HttpUtility: under Mono it replaces the
        /// process's appSettings by web.config's.
        /// </summary>
        public static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in (body ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)))
                form[Decode(pair[0])] = pair.Length > 1 ? Decode(pair[1]) : string.Empty;
            return form;
        }

        private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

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
