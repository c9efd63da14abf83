// Part of the server stand-in: the classic ASP.NET SignalR 2 protocol (negotiate, connect, start, poll, send, abort) for the app's HubConnection.
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenreTraApi
{
    public static class SignalR
    {
        class Connection
        {
            public readonly List<JToken> Messages = new();
            public TaskCompletionSource Changed = new(TaskCreationOptions.RunContinuationsAsynchronously);
            public bool Closed;
        }

        static readonly ConcurrentDictionary<string, Connection> connections = new();

        /// <summary>Sends a hub call to a connection: the client's proxy "myHub" receives method(args). False if it is gone.</summary>
        public static bool Push(string connectionId, string method, params object[] args)
        {
            if (connectionId == null || !connections.TryGetValue(connectionId, out var conn)) return false;
            Add(conn, new JObject { ["H"] = "myHub", ["M"] = method, ["A"] = JArray.FromObject(args) });
            return true;
        }

        static void Add(Connection conn, JToken message)
        {
            TaskCompletionSource old;
            lock (conn)
            {
                if (message != null) conn.Messages.Add(message);
                old = conn.Changed;
                conn.Changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            old.TrySetResult();
        }

        // The messages after cursor, as the transports carry them: {"C": new cursor, "M": [...]}.
        static JObject Batch(Connection conn, ref int cursor)
        {
            lock (conn)
            {
                var batch = new JObject { ["C"] = conn.Messages.Count.ToString(), ["M"] = new JArray(conn.Messages.Skip(cursor)) };
                cursor = conn.Messages.Count;
                return batch;
            }
        }

        static async Task Wait(Connection conn, int cursor, TimeSpan timeout, CancellationToken aborted)
        {
            Task changed;
            lock (conn)
            {
                if (conn.Messages.Count > cursor || conn.Closed) return;
                changed = conn.Changed.Task;
            }
            try { await changed.WaitAsync(timeout, aborted); } catch (TimeoutException) { } catch (OperationCanceledException) { }
        }

        public static void Map(WebApplication app, string path)
        {
            app.MapMethods(path + "/{action}", new[] { "GET", "POST" }, async (HttpContext http, string action) =>
            {
                var q = http.Request.Query;
                var json = (object o) => { http.Response.ContentType = "application/json; charset=utf-8"; return http.Response.WriteAsync(JsonConvert.SerializeObject(o)); };
                if (action == "negotiate")
                {
                    string id = Guid.NewGuid().ToString();
                    connections[id] = new Connection();
                    // TryWebSockets false and a null KeepAliveTimeout tell the client to use only
                    // the other transports and to expect no keep-alive messages. A real SignalR 2
                    // server offers WebSockets where the host supports them and sends keep-alives.
                    await json(new
                    {
                        Url = path, ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = (double?)null, DisconnectTimeout = 30.0,
                        ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = "1.5", TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                    });
                    return;
                }
                if (action == "ping")
                {
                    await json(new { Response = "pong" });
                    return;
                }
                if (!connections.TryGetValue(q["connectionToken"].ToString(), out var conn))
                {
                    http.Response.StatusCode = 400;
                    return;
                }
                int cursor = int.TryParse(q["messageId"], out var m) ? m : 0;
                switch (action)
                {
                    case "start":
                        await json(new { Response = "started" });
                        break;
                    case "abort":
                        conn.Closed = true;
                        connections.TryRemove(q["connectionToken"].ToString(), out _);
                        Add(conn, null);
                        break;
                    case "send":
                        // Hub invocations from the client ({"H","M","A","I"}): the stand-in's hub has no methods; it completes the call.
                        var form = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(await new StreamReader(http.Request.Body).ReadToEndAsync());
                        await json(new { I = JObject.Parse(form["data"].ToString())["I"] });
                        break;
                    case "poll":
                        await Wait(conn, cursor, TimeSpan.FromSeconds(20), http.RequestAborted);
                        await json(Batch(conn, ref cursor));
                        break;
                    case "connect" or "reconnect" when q["transport"] == "serverSentEvents":
                        http.Response.ContentType = "text/event-stream";
                        await http.Response.WriteAsync("data: initialized\n\n");
                        var first = Batch(conn, ref cursor);
                        first["S"] = 1;
                        while (!conn.Closed && !http.RequestAborted.IsCancellationRequested)
                        {
                            var batch = first ?? Batch(conn, ref cursor);
                            first = null;
                            if (batch.Value<JArray>("M").Count > 0 || batch["S"] != null)
                            {
                                await http.Response.WriteAsync("data: " + batch.ToString(Formatting.None) + "\n\n");
                                await http.Response.Body.FlushAsync();
                            }
                            await Wait(conn, cursor, TimeSpan.FromSeconds(20), http.RequestAborted);
                        }
                        break;
                    case "connect" or "reconnect":
                        var init = Batch(conn, ref cursor);
                        init["S"] = 1;
                        await json(init);
                        break;
                    default:
                        http.Response.StatusCode = 404;
                        break;
                }
            });
        }
    }
}
