// Stand-in for the game's REST server and its SignalR hub (the real servers are not on this machine): 127.0.0.1 only, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// A started server; Dispose stops it.
    public sealed class RunningServer : IDisposable
    {
        public WebApplication App;
        public Store Store;
        public string Url;   // http://127.0.0.1:<port>
        public int Port;

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Build(args);
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("GameServer stand-in listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }

        /// Starts a server on that port (0 = a free one) and returns it once it listens.
        public static RunningServer Start(int port = 0)
        {
            var app = Build(new[] { "--port", port.ToString() });
            app.StartAsync().GetAwaiter().GetResult();
            string url = app.Urls.First();
            return new RunningServer { App = app, Store = app.Services.GetRequiredService<Store>(), Url = url, Port = new Uri(url).Port };
        }

        public static WebApplication Build(string[] args)
        {
            int port = 5080;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
            else if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int envPort)) port = envPort;

            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string seed = Path.Combine(dir, "accounts.json");
            if (!File.Exists(seed)) seed = Path.Combine(AppContext.BaseDirectory, "accounts.json");

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = dir });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Services.AddSingleton(Store.Load(seed));
            builder.Services.AddSignalR();

            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();

            // The hub needs the token in the query string (Bearer=<token>).
            app.Use(async (ctx, next) =>
            {
                if (ctx.Request.Path.StartsWithSegments("/signalr") && TestHub.UserOf(store, ctx) == 0)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                await next();
            });
            app.MapHub<TestHub>("/signalr/hubs/TestHub");
            Rooms.Map(app);
            app.MapPost("/token", (Delegate)((HttpContext ctx) => Token(ctx, store)));
            app.Map("/{controller}/{method}", (HttpContext ctx, string controller, string method) => Handle(ctx, controller, method, store));
            return app;
        }

        static async Task<IResult> Token(HttpContext ctx, Store s)
        {
            var form = QueryHelpers.ParseQuery(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
            lock (s.Lock)
            {
                int uid = form.TryGetValue("grant_type", out var g) && g == "password" ? s.Login(form["username"], form["password"]) : 0;
                if (uid == 0) return Results.Text("{\"error\":\"invalid_grant\"}", "application/json", statusCode: 400);
                return Json(new JsonObject { ["access_token"] = s.NewToken(uid), ["token_type"] = "bearer", ["expires_in"] = 18000 });
            }
        }

        static async Task<IResult> Handle(HttpContext ctx, string controller, string method, Store s)
        {
            string auth = ctx.Request.Headers.Authorization.ToString();
            int me;
            lock (s.Lock) me = auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? s.UserOf(auth.Substring(7)) : 0;
            if (me == 0) return Results.Text("{\"message\":\"Authorization has been denied for this request.\"}", "application/json", statusCode: 401);

            JsonNode arg = null;
            string text = HttpMethods.IsGet(ctx.Request.Method) ? ctx.Request.Query["id"].ToString() : await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            if (!string.IsNullOrWhiteSpace(text))
            {
                try { arg = JsonNode.Parse(text); }
                catch (JsonException) { arg = HttpMethods.IsGet(ctx.Request.Method) ? JsonValue.Create(text) : null; }
            }
            lock (s.Lock) return Dispatch(s, me, controller.ToLowerInvariant(), method.ToLowerInvariant(), arg);
        }

        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static IResult Json(JsonNode n) => Results.Text(n == null ? "null" : n.ToJsonString(Plain), "application/json");
        static IResult Json(IEnumerable<JsonObject> items) => Json(new JsonArray(items.Select(x => (JsonNode)x.DeepClone()).ToArray()));
        static readonly IResult Done = Results.Ok();                  // 200, no body
        static readonly IResult NotFound = Results.StatusCode(204);   // client: NotExistException
        static readonly IResult Doublon = Results.StatusCode(400);    // client: DoublonException
        static IResult Exists(string body) => Results.Text(body, "application/json", statusCode: 406);  // client: ExistException(body)

        static List<JsonObject> Objects(JsonNode n) => n is JsonArray a ? a.OfType<JsonObject>().ToList() : n is JsonObject o ? new List<JsonObject> { o } : new List<JsonObject>();
        static List<int> Ints(JsonNode n) => n is JsonArray a ? a.Select(Store.ToInt).ToList() : n is JsonObject o ? o.Select(kv => Store.ToInt(kv.Value)).ToList() : new List<int>();

        static readonly Regex EquipmentCall = new Regex("^(get|addorupdate|delete)(weapon|shield)(s?)$");

        static IResult Dispatch(Store s, int me, string c, string m, JsonNode arg)
        {
            int id = Store.ToInt(arg);
            var obj = arg as JsonObject;
            switch (c + "/" + m)
            {
                case "connection/connect":
                {
                    s.LastPing[me] = DateTime.UtcNow;
                    var echo = (obj?.DeepClone() as JsonObject) ?? new JsonObject();
                    echo["lastPing"] = DateTime.Now;
                    return Json(echo);
                }

                // ---- profile ----
                case "profil/getprofil":   // without an id: the caller's own profile (the client learns its userId from it)
                    return s.Profiles.TryGetValue(id == 0 ? me : id, out var profile) ? Json(profile) : NotFound;
                case "profil/updateprofil":
                {
                    int uid = obj == null ? 0 : Store.ToInt(Store.Member(obj, "userId"));
                    if (uid == 0) uid = me;
                    if (obj == null || !s.Profiles.TryGetValue(uid, out var stored)) return NotFound;
                    foreach (var kv in obj.ToList())
                    {
                        var same = stored.Select(x => x.Key).FirstOrDefault(k => string.Equals(k, kv.Key, StringComparison.OrdinalIgnoreCase));
                        if (same != null) stored.Remove(same);
                        stored[kv.Key] = kv.Value?.DeepClone();
                    }
                    stored["userId"] = uid;
                    return Done;
                }
                case "profil/getprofils":
                {
                    string gameId = (string)Store.Member(obj, "gameId");
                    int uid = s.Profiles.Where(p => string.Equals((string)Store.Member(p.Value, "gameId"), gameId, StringComparison.OrdinalIgnoreCase)).Select(p => p.Key).FirstOrDefault();
                    return uid == 0 ? NotFound : Json(s.FriendView(me, uid));
                }
                case "profil/getfacebookprofils":
                {
                    var ids = (arg as JsonArray)?.Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
                    return Json(s.Profiles.Where(p => ids.Contains((string)Store.Member(p.Value, "fbId"))).Select(p => s.FriendView(me, p.Key)).ToList());
                }
                case "profil/gettop100":
                    return Json(s.Profiles.Keys.Select(uid => s.FriendView(me, uid))
                        .OrderByDescending(f => Store.ToInt(f["rank"])).ThenByDescending(f => Store.ToLong(f["totalWins"])).Take(100).ToList());

                // ---- spirits, jinrais, skins, smith ----
                case "userspirits/getspirits": return Json(s.Of("spirits", id));
                case "userspirits/addorupdatespirit": return obj == null ? Doublon : Json(s.Upsert("spirits", obj, me, "spiritId"));
                case "userjinrais/getjinrais": return Json(s.Of("jinrais", id));
                case "userjinrais/addorupdatejinrai": return obj == null ? Doublon : Json(s.Upsert("jinrais", obj, me, "jinraiId"));
                case "userspiritskins/getskins": return Json(s.Of("skins", id));
                case "userspiritskins/addskin":
                {
                    if (obj == null) return Doublon;
                    var owned = s.Of("skins", me).FirstOrDefault(k => Store.ToInt(k["spiritSkinId"]) == Store.ToInt(Store.Member(obj, "spiritSkinId")));
                    return owned != null ? Exists(owned.ToJsonString(Plain)) : Json(s.Upsert("skins", obj, me));
                }
                case "usersmith/getsmith":
                    return s.Smiths.TryGetValue(id, out var smith) ? Json(smith) : NotFound;
                case "usersmith/updatesmith":
                    if (obj == null) return Doublon;
                    s.Smiths[me] = (JsonObject)obj.DeepClone();
                    s.Smiths[me]["userId"] = me;
                    return Done;

                // ---- friends ----
                case "friends/get":
                    return Json(s.FriendIds(id, true).Where(s.Profiles.ContainsKey).Select(f => s.FriendView(id, f)).ToList());
                case "friends/add":
                {
                    var ids = Ints(arg);
                    int friend = ids.Count > 1 ? ids[1] : 0;
                    if (friend == me || !s.Profiles.ContainsKey(friend)) return NotFound;
                    if (s.Friendship(me, friend) != null) return Doublon;
                    if (s.FriendIds(me).Count >= 50 || s.FriendIds(friend).Count >= 50) return Exists("{\"message\":\"Too many friends\"}");
                    s.Friendships.Add(new JsonObject { ["userId"] = me, ["friendId"] = friend, ["accepted"] = false });
                    return Json(s.FriendView(me, friend));
                }
                case "friends/accept":
                {
                    var ids = Ints(arg);
                    int asker = ids.Count > 1 ? ids[1] : 0;
                    var f = s.Friendship(me, asker);
                    if (f == null || Store.ToInt(f["friendId"]) != me) return NotFound;
                    if ((bool)f["accepted"]) return Doublon;
                    f["accepted"] = true;
                    return Done;
                }
                case "friends/delete":
                {
                    var ids = Ints(arg);
                    var f = s.Friendship(me, ids.Count > 1 ? ids[1] : 0);
                    if (f == null) return NotFound;
                    s.Friendships.Remove(f);
                    return Done;
                }

                // ---- mail ----
                case "emails/getemails":
                    return Json(s.Of("emails", id).Where(e => !(e["expiration"] is JsonValue v && v.TryGetValue<DateTime>(out var end) && end < DateTime.Now))
                        .Select(e => { var copy = (JsonObject)e.DeepClone(); copy["currentDate"] = DateTime.Now; return copy; }).ToList());
                case "emails/sendemail":
                case "emails/sendemails":
                    foreach (var mail in Objects(arg)) s.AddEmail(mail, me);
                    return Done;
                case "emails/deleteemail":
                    return obj != null && s.Remove("emails", Store.ToInt(obj["id"]), me) ? Done : NotFound;

                // ---- daily rewards ----
                case "dailyrewards/getdailyrewards": return Json(s.DailyRewards);
                case "dailyrewards/getstep": return Json(s.DailyStep(id));

                // ---- boss event ----
                case "bossevents/getbossevent":
                    return s.BossEvent == null ? NotFound : Json(s.BossEvent);
                case "bossevents/addscorebosslifebar":
                {
                    var v = Ints(arg);   // ip<bossEventId, userId, score>
                    if (s.BossEvent == null || v.Count < 3 || v[0] != Store.ToInt(s.BossEvent["id"])) return NotFound;
                    s.BossEvent["currentLife"] = Math.Max(0, Store.ToInt(s.BossEvent["currentLife"]) - v[2]);
                    s.BossDamage[v[1]] = s.BossDamage.GetValueOrDefault(v[1]) + v[2];
                    return Json(s.BossEvent);
                }
                case "bossevents/getpoolranks":
                    return Json(BossRanks(s, me));
                case "bossevents/getrank":
                {
                    var mine = BossRanks(s, me).FirstOrDefault(f => Store.ToInt(f["id"]) == id);
                    if (mine != null) return Json(mine);
                    if (!s.Profiles.ContainsKey(id)) return NotFound;
                    var view = s.FriendView(me, id);
                    view["totalBattles"] = 0;
                    view["totalWins"] = 0;
                    return Json(view);
                }
            }

            var eq = c == "equipments" ? EquipmentCall.Match(m) : Match.Empty;
            if (eq.Success)
            {
                string kind = eq.Groups[2].Value + "s";
                bool many = eq.Groups[3].Value == "s";
                switch (eq.Groups[1].Value)
                {
                    case "get": return Json(s.Of(kind, id));
                    case "addorupdate":
                        var saved = Objects(arg).Select(x => s.Upsert(kind, x, me)).ToList();
                        return many ? Done : saved.Count == 0 ? Doublon : Json(saved[0]);
                    default:
                        int n = Objects(arg).Count(x => s.Remove(kind, Store.ToInt(x["id"]), me));
                        return many || n > 0 ? Done : NotFound;
                }
            }
            return Results.NotFound();
        }

        /// Boss ranking: FriendsS with totalBattles = position, totalWins = damage dealt.
        static List<JsonObject> BossRanks(Store s, int viewer)
        {
            int pos = 0;
            return s.BossDamage.Where(d => s.Profiles.ContainsKey(d.Key)).OrderByDescending(d => d.Value).Select(d =>
            {
                var f = s.FriendView(viewer, d.Key);
                f["totalBattles"] = ++pos;
                f["totalWins"] = d.Value;
                return f;
            }).ToList();
        }
    }

    /// The SignalR hub the game's HubClient talks to; it only relays "TYPE|id[|text]" messages.
    public class TestHub : Hub
    {
        readonly Store s;
        readonly IHubContext<TestHub> hub;

        public TestHub(Store store, IHubContext<TestHub> hubContext) { s = store; hub = hubContext; }

        public static int UserOf(Store s, HttpContext ctx)
        {
            string token = ctx.Request.Query["Bearer"].ToString();
            string auth = ctx.Request.Headers.Authorization.ToString();
            if (string.IsNullOrEmpty(token) && auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase)) token = auth.Substring(7);
            lock (s.Lock) return s.UserOf(token);
        }

        static object Msg(string message) => new { message };
        static int Id(JsonElement e) => e.ValueKind == JsonValueKind.Number ? e.GetInt32() : int.Parse(e.ToString());
        int Me { get { lock (s.Lock) return s.Connections.GetValueOrDefault(Context.ConnectionId); } }

        /// Sends "STATUS|userId" to the members of the user's group and to the user's connected friends.
        public static Task Notify(IHubClients<IClientProxy> clients, Store s, int uid, string status)
        {
            List<string> to;
            lock (s.Lock)
            {
                var set = new HashSet<string>(s.Groups.GetValueOrDefault(uid.ToString()) ?? new HashSet<string>());
                foreach (int f in s.FriendIds(uid))
                    if (s.Signal.TryGetValue(f, out var conn)) set.Add(conn);
                set.RemoveWhere(conn => s.Connections.GetValueOrDefault(conn) == uid);
                to = set.ToList();
            }
            return to.Count == 0 ? Task.CompletedTask : clients.Clients(to).SendAsync("newMessageReceived", Msg(status + "|" + uid));
        }

        public override Task OnConnectedAsync()
        {
            var http = Context.GetHttpContext();
            int uid = http == null ? 0 : UserOf(s, http);
            if (uid == 0) { Context.Abort(); return Task.CompletedTask; }
            bool first;
            lock (s.Lock)
            {
                first = !s.Signal.ContainsKey(uid);
                s.Connections[Context.ConnectionId] = uid;
                s.Signal[uid] = Context.ConnectionId;
                s.Paused.Remove(uid);
            }
            return first ? Notify(Clients, s, uid, "CONNECTED") : Task.CompletedTask;   // friends see the user come online
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            int uid;
            bool last;
            lock (s.Lock)
            {
                uid = s.Connections.GetValueOrDefault(Context.ConnectionId);
                s.Connections.Remove(Context.ConnectionId);
                foreach (var g in s.Groups.Values) g.Remove(Context.ConnectionId);
                if (s.Signal.TryGetValue(uid, out var sig) && sig == Context.ConnectionId)
                {
                    var other = s.Connections.FirstOrDefault(kv => kv.Value == uid).Key;
                    if (other != null) s.Signal[uid] = other; else s.Signal.Remove(uid);
                }
                last = uid != 0 && !s.Signal.ContainsKey(uid);
                if (last) s.Paused.Remove(uid);
            }
            return last ? Notify(hub.Clients, s, uid, "DISCONNECTED") : Task.CompletedTask;
        }

        public Task ResetTimeOut()
        {
            int uid = Me;
            bool timedOut;
            lock (s.Lock)
            {
                timedOut = s.Paused.TryGetValue(uid, out var t) && DateTime.UtcNow - t > s.DisconnectTimeout;
                s.Paused.Remove(uid);
            }
            return timedOut ? Notify(Clients, s, uid, "CONNECTED") : Task.CompletedTask;
        }

        public void UpdateSignal(JsonElement userId)
        {
            int uid = Id(userId);
            lock (s.Lock) if (s.Connections.GetValueOrDefault(Context.ConnectionId) == uid) s.Signal[uid] = Context.ConnectionId;
        }

        public void StartDisconnectTimeOut(JsonElement userId)
        {
            int uid = Id(userId);
            var stamp = DateTime.UtcNow;
            TimeSpan wait;
            lock (s.Lock) { s.Paused[uid] = stamp; wait = s.DisconnectTimeout; }
            var clients = hub.Clients;
            _ = Task.Delay(wait + TimeSpan.FromMilliseconds(50)).ContinueWith(_ =>
            {
                bool still;
                lock (s.Lock) still = s.Paused.TryGetValue(uid, out var t) && t == stamp;
                return still ? Notify(clients, s, uid, "DISCONNECTED") : Task.CompletedTask;
            }).Unwrap();
        }

        public Task SendMessageNotifToFriends(JsonElement userId, string status) => Notify(Clients, s, Id(userId), status);

        public void CreateGroup(JsonElement userId) => Join(Id(userId).ToString(), Context.ConnectionId);

        public void JoinAGroup(JsonElement ownerId, JsonElement userId)
        {
            string conn;
            lock (s.Lock) conn = s.Signal.TryGetValue(Id(userId), out var c) ? c : Context.ConnectionId;
            Join(Id(ownerId).ToString(), conn);
        }

        void Join(string group, string conn)
        {
            lock (s.Lock)
            {
                if (!s.Groups.TryGetValue(group, out var set)) s.Groups[group] = set = new HashSet<string>();
                set.Add(conn);
            }
        }

        public void RemoveFromAGroup(string group)
        {
            lock (s.Lock) if (s.Groups.TryGetValue(group, out var set)) set.Remove(Context.ConnectionId);
        }

        public Task SendToClient(string signalId, string message)
        {
            bool live;
            lock (s.Lock) live = signalId != null && s.Connections.ContainsKey(signalId);
            return live ? Clients.Client(signalId).SendAsync("newMessageReceived", Msg(message))
                        : Clients.Caller.SendAsync("newMessageReceived", Msg("ERROR|" + signalId + "|not connected"));
        }
    }
}
