// Part of the server stand-in: the web host, the route table, the bearer-token check and the call context.
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    /// <summary>One signed-in session, found by its bearer token.</summary>
    public class Session
    {
        public string Token;
        public JObject Cuenta;
        public JObject Usuario;
        public long CiaId;
    }

    /// <summary>What a route handler gets: the query, the JSON body and the caller's session.</summary>
    public class Call
    {
        public HttpContext Http;
        public JToken Body;
        public Session Session;
        public string Base;

        public string Q(string name) => Http.Request.Query.TryGetValue(name, out var v) ? v.ToString() : null;
        public int Int(string name, int empty = 0) => int.TryParse(Q(name), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : empty;
        public long Long(string name, long empty = 0) => long.TryParse(Q(name), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : empty;
        public bool Bool(string name) => bool.TryParse(Q(name), out var b) && b;
        public DateTime? Date(string name) => Store.DateOf(Q(name));
        public T BodyAs<T>() => Body == null ? default : Body.ToObject<T>();

        public long Cia => Session.CiaId;
        public JObject Company => Store.Find("Company", "Cia_id", Cia);
        /// <summary>The records of the caller's company (those without Cia_id are shared).</summary>
        public IEnumerable<JObject> Mine(string collection) => Store.All(collection).Where(r => r["Cia_id"] == null || Store.Same(r["Cia_id"], Cia));
    }

    public static partial class Routes
    {
        static readonly Dictionary<string, (Func<Call, object> handler, bool open)> table = new(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, Session> Sessions = new();

        /// <summary>Adds a route "Model/Method" (any base, GET or POST). open: no token needed.</summary>
        public static void Map(string route, Func<Call, object> handler, bool open = false) => table[route] = (handler, open);

        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        /// <summary>Calls every static MapXxx() method of Routes (one per file of routes).</summary>
        internal static void MapAll()
        {
            foreach (var m in typeof(Routes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(m => m.Name.StartsWith("Map") && m.Name != "Map" && m.Name != "MapAll" && m.GetParameters().Length == 0))
            {
                m.Invoke(null, null);
            }
        }

        internal static async Task Handle(HttpContext http, string root, string model, string method)
        {
            if (!table.TryGetValue(model + "/" + method, out var route))
            {
                await Write(http, 404, Reply.Fail("Ruta desconocida: " + model + "/" + method));
                return;
            }
            var call = new Call { Http = http, Base = root };
            string auth = http.Request.Headers.Authorization.ToString();
            lock (Sessions) call.Session = auth.StartsWith("Bearer ") ? Sessions.GetValueOrDefault(auth.Substring(7).Trim()) : null;
            if (!route.open && call.Session == null)
            {
                await Write(http, 401, Reply.Fail("Token inválido o vencido"));
                return;
            }
            string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
            call.Body = string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body);
            object result = route.handler(call);
            if (result is byte[] bytes)
            {
                http.Response.ContentType = "application/octet-stream";
                await http.Response.Body.WriteAsync(bytes);
            }
            else
            {
                await Write(http, 200, result);
            }
        }

        internal static Task Write(HttpContext http, int status, object value)
        {
            http.Response.StatusCode = status;
            http.Response.ContentType = "application/json; charset=utf-8";
            return http.Response.WriteAsync(JsonConvert.SerializeObject(value));
        }
    }

    public static class Server
    {
        static readonly string[] bases = { "prodv3/api", "reportes/api", "CloudWebApi" };

        /// <summary>Builds and starts the stand-in on url (null: the --urls argument, else http://127.0.0.1:5080).</summary>
        public static WebApplication Start(string url, string[] args = null)
        {
            var builder = WebApplication.CreateBuilder(args ?? Array.Empty<string>());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url ?? builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
            var app = builder.Build();

            Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            Routes.MapAll();

            // Connection probe (CheckConnectionAsync): the root and each base answer 200.
            app.MapMethods("/", new[] { "GET", "HEAD" }, () => "FenreTra");
            foreach (string b in bases)
            {
                string root = b;
                app.MapMethods("/" + b, new[] { "GET", "HEAD" }, () => "FenreTra");
                app.MapMethods("/" + b + "/{model}/{method}", new[] { "GET", "POST" },
                    (HttpContext http, string model, string method) => Routes.Handle(http, root, model, method));
            }
            SignalR.Map(app, "/reportes/signalr");
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static void Main(string[] args)
        {
            var app = Start(null, args);
            Console.WriteLine("FenreTra server stand-in on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
