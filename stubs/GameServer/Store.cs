// Stand-in for the game's server database: accounts, profiles and user items kept in memory as JSON, seeded from accounts.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Store
    {
        public static readonly string[] Kinds = { "weapons", "shields", "spirits", "jinrais", "skins", "emails" };

        public readonly object Lock = new object();
        public readonly List<JsonObject> Accounts = new List<JsonObject>();                  // email, password, userId
        public readonly Dictionary<int, JsonObject> Profiles = new Dictionary<int, JsonObject>();  // userId -> UserNetwork
        public readonly Dictionary<int, JsonObject> Smiths = new Dictionary<int, JsonObject>();
        public readonly Dictionary<int, JsonObject> Daily = new Dictionary<int, JsonObject>();     // userId -> {step, taken, day}
        public readonly Dictionary<string, List<JsonObject>> Items = new Dictionary<string, List<JsonObject>>();
        public readonly List<JsonObject> Friendships = new List<JsonObject>();               // {userId: asked, friendId: was asked, accepted}
        public JsonArray DailyRewards = new JsonArray();
        public JsonObject BossEvent;
        public readonly Dictionary<int, long> BossDamage = new Dictionary<int, long>();
        public readonly Dictionary<string, int> Tokens = new Dictionary<string, int>();
        public readonly Dictionary<int, DateTime> LastPing = new Dictionary<int, DateTime>();
        public readonly Dictionary<(int, int), DateTime> LastGift = new Dictionary<(int, int), DateTime>();
        // Hub state
        public readonly Dictionary<string, int> Connections = new Dictionary<string, int>();  // connectionId -> userId
        public readonly Dictionary<int, string> Signal = new Dictionary<int, string>();       // userId -> connectionId (signalId)
        public readonly Dictionary<int, DateTime> Paused = new Dictionary<int, DateTime>();   // StartDisconnectTimeOut time
        public readonly Dictionary<string, HashSet<string>> Groups = new Dictionary<string, HashSet<string>>();
        public TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(60);
        public TimeSpan PingWindow = TimeSpan.FromMinutes(1);
        int nextId = 1;

        public static Store Load(string path)
        {
            var root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            var s = new Store();
            foreach (string k in Kinds) s.Items[k] = new List<JsonObject>();
            foreach (JsonObject a in root["accounts"].AsArray())
            {
                int uid = ToInt(a["userId"]);
                s.Accounts.Add(new JsonObject { ["email"] = (string)a["email"], ["password"] = (string)a["password"], ["userId"] = uid });
                var profile = (JsonObject)a["profile"].DeepClone();
                profile["userId"] = uid;
                s.Profiles[uid] = profile;
                if (a["smith"] is JsonObject smith) { smith = (JsonObject)smith.DeepClone(); smith["userId"] = uid; s.Smiths[uid] = smith; }
                s.Daily[uid] = (a["daily"]?.DeepClone() as JsonObject) ?? new JsonObject { ["step"] = 0, ["taken"] = false };
                foreach (string k in Kinds)
                    if (a[k] is JsonArray list)
                        foreach (JsonObject item in list)
                        {
                            var copy = (JsonObject)item.DeepClone();
                            copy[Owner(k)] = uid;
                            if (k == "emails") FillEmail(copy);
                            s.Items[k].Add(copy);
                        }
            }
            if (root["friendships"] is JsonArray fs) foreach (JsonObject f in fs) s.Friendships.Add((JsonObject)f.DeepClone());
            if (root["dailyRewards"] is JsonArray dr) s.DailyRewards = (JsonArray)dr.DeepClone();
            if (root["bossEvent"] is JsonObject be)
            {
                s.BossEvent = (JsonObject)be.DeepClone();
                int days = ToInt(s.BossEvent["durationDays"]);
                s.BossEvent.Remove("durationDays");
                if (s.BossEvent["startDate"] == null) s.BossEvent["startDate"] = DateTime.Today;
                if (s.BossEvent["endDate"] == null) s.BossEvent["endDate"] = DateTime.Today.AddDays(days > 0 ? days : 7);
                if (s.BossEvent["isOpen"] == null) s.BossEvent["isOpen"] = true;
            }
            s.nextId = 1 + s.Items.Values.SelectMany(l => l).Select(i => ToInt(i["id"])).DefaultIfEmpty(0).Max();
            return s;
        }

        // ---- helpers on JSON values ----
        public static string Owner(string kind) => kind == "emails" ? "destinationId" : "userId";

        public static JsonNode Member(JsonObject o, string name)
        {
            if (o == null) return null;
            if (o.TryGetPropertyValue(name, out var v)) return v;
            foreach (var kv in o) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        public static long ToLong(JsonNode n)
        {
            if (n is not JsonValue) return 0;
            string t = n.ToJsonString().Trim('"');
            if (long.TryParse(t, out long l)) return l;
            return double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (long)d : 0;
        }

        public static int ToInt(JsonNode n) => (int)ToLong(n);

        static bool IsDefaultDate(JsonNode n) => n == null || n.ToJsonString().Contains("0001-01-01");

        static void FillEmail(JsonObject e)
        {
            if (IsDefaultDate(e["expiration"])) e["expiration"] = DateTime.Now.AddDays(30);
        }

        public static int Level(JsonObject profile)
        {
            var lv = Member(profile, "level");
            return lv is JsonObject o ? ToInt(Member(o, "Level")) : ToInt(lv);
        }

        // ---- accounts, tokens ----
        public int Login(string email, string password)
        {
            var a = Accounts.FirstOrDefault(x => string.Equals((string)x["email"], email, StringComparison.OrdinalIgnoreCase) && (string)x["password"] == password);
            return a == null ? 0 : ToInt(a["userId"]);
        }

        public string NewToken(int uid)
        {
            string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');
            Tokens[token] = uid;
            return token;
        }

        public int UserOf(string token) => token != null && Tokens.TryGetValue(token.Trim(), out int uid) ? uid : 0;

        // ---- user items ----
        public List<JsonObject> Of(string kind, int uid) => Items[kind].Where(i => ToInt(i[Owner(kind)]) == uid).ToList();

        /// Stores the item for its owner (the caller unless an email); id > 0 updates, else a new id (or the owner's item with the same key).
        public JsonObject Upsert(string kind, JsonObject item, int uid, string key = null)
        {
            var copy = (JsonObject)item.DeepClone();
            copy[Owner(kind)] = uid;
            var mine = Of(kind, uid);
            int id = ToInt(copy["id"]);
            var old = mine.FirstOrDefault(i => id > 0 && ToInt(i["id"]) == id)
                ?? (key != null && id <= 0 ? mine.FirstOrDefault(i => ToInt(Member(i, key)) == ToInt(Member(copy, key))) : null);
            if (old != null) { copy["id"] = ToInt(old["id"]); Items[kind][Items[kind].IndexOf(old)] = copy; }
            else { copy["id"] = nextId++; Items[kind].Add(copy); }
            return (JsonObject)copy.DeepClone();
        }

        public bool Remove(string kind, int id, int uid) => Items[kind].RemoveAll(i => ToInt(i["id"]) == id && ToInt(i[Owner(kind)]) == uid) > 0;

        public void AddEmail(JsonObject mail, int sender)
        {
            var e = (JsonObject)mail.DeepClone();
            if (e["senderId"] == null) e["senderId"] = sender;
            e["id"] = nextId++;
            e["currentDate"] = DateTime.Now;
            FillEmail(e);
            int from = ToInt(e["senderId"]), to = ToInt(e["destinationId"]);
            Items["emails"].Add(e);
            if (ToInt(e["type"]) == 2) LastGift[(from, to)] = DateTime.Now;                      // FriendGift
            if (from == to && ((string)e["message"] ?? "").Contains("DailyRewards:DailyRewardMessage") && Daily.TryGetValue(to, out var d))
                d["taken"] = true;                                                             // the daily reward was claimed
        }

        public JsonObject DailyStep(int uid)
        {
            if (!Daily.TryGetValue(uid, out var d)) Daily[uid] = d = new JsonObject { ["step"] = 0, ["taken"] = false };
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if ((string)d["day"] != today)
            {
                if (d["day"] != null && (bool)d["taken"])
                    d["step"] = (ToInt(d["step"]) + 1) % Math.Max(1, DailyRewards.Count);
                if (d["day"] != null) d["taken"] = false;
                d["day"] = today;
            }
            return new JsonObject { ["step"] = ToInt(d["step"]), ["taken"] = (bool)d["taken"] };
        }

        // ---- friends ----
        public JsonObject Friendship(int a, int b) => Friendships.FirstOrDefault(f =>
            (ToInt(f["userId"]) == a && ToInt(f["friendId"]) == b) || (ToInt(f["userId"]) == b && ToInt(f["friendId"]) == a));

        /// Accepted friends, plus (when asked) users whose request to uid is pending.
        public List<int> FriendIds(int uid, bool withIncoming = false) => Friendships
            .Where(f => (bool)f["accepted"] ? (ToInt(f["userId"]) == uid || ToInt(f["friendId"]) == uid) : withIncoming && ToInt(f["friendId"]) == uid)
            .Select(f => ToInt(f["userId"]) == uid ? ToInt(f["friendId"]) : ToInt(f["userId"])).Distinct().ToList();

        public bool IsConnected(int uid)
        {
            bool hub = Signal.ContainsKey(uid) && !(Paused.TryGetValue(uid, out var t) && DateTime.UtcNow - t > DisconnectTimeout);
            return hub || (LastPing.TryGetValue(uid, out var p) && DateTime.UtcNow - p < PingWindow);
        }

        /// The FriendsS the viewer sees for another user.
        public JsonObject FriendView(int viewer, int other)
        {
            var p = Profiles[other];
            var f = Friendship(viewer, other);
            var stats = Member(p, "stats") as JsonObject;
            long wins = ToLong(Member(stats, "Victory")), losses = ToLong(Member(stats, "Defeat"));
            return new JsonObject
            {
                ["id"] = other,
                ["gameId"] = Member(p, "gameId")?.DeepClone(),
                ["name"] = Member(p, "userName")?.DeepClone(),
                ["avatarId"] = ToInt(Member(p, "avatarId")),
                ["fbId"] = Member(p, "fbId")?.DeepClone(),
                ["isConnected"] = IsConnected(other),
                ["signalId"] = Signal.TryGetValue(other, out var sig) ? sig : null,
                ["friendAcceptedId"] = f != null && (bool)f["accepted"] ? ToInt(f["friendId"]) : 0,
                ["userAcceptedId"] = f != null ? ToInt(f["userId"]) : 0,
                ["playerLevel"] = Level(p),
                ["rank"] = ToInt(Member(stats, "Rank")),
                ["totalBattles"] = wins + losses,
                ["totalWins"] = wins,
                ["lastSentGift"] = LastGift.TryGetValue((viewer, other), out var g) ? g : new DateTime(2000, 1, 1),
                ["now"] = DateTime.Now,
            };
        }
    }
}
