// Stand-in for Google's real-time rooms and Photon's relay: pairs two players who asked with the same variant, passes each
// what the other sends, in order, and tells one when the other leaves or stops asking for news. In memory, no security.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public class Rooms
    {
        class Seat
        {
            public string Id;
            public uint Variant;
            public Seat Other;
            public DateTime LastPoll = DateTime.UtcNow;
            public readonly JsonArray News = new JsonArray();
        }

        static readonly TimeSpan Silence = TimeSpan.FromSeconds(5);   // a player who has not asked for news for so long has left
        readonly Dictionary<string, Seat> seats = new Dictionary<string, Seat>();
        int count;

        // POST join?variant=N: a new participant's id; POST send?participant=id: the body goes to the room's other member;
        // GET poll?participant=id: the participant's news ([{"connected":[ids]}, {"rpc":body}, {"left":id}]); POST leave?participant=id.
        public static void Map(WebApplication app)
        {
            var rooms = new Rooms();
            app.MapPost("/realtime/join", (uint variant) => rooms.Join(variant));
            app.MapGet("/realtime/poll", (string participant) => rooms.Poll(participant));
            app.MapPost("/realtime/send", async (HttpContext ctx, string participant) => rooms.Send(participant, await new StreamReader(ctx.Request.Body).ReadToEndAsync()));
            app.MapPost("/realtime/leave", (string participant) => { lock (rooms.seats) rooms.Leave(participant); });
        }

        string Join(uint variant)
        {
            lock (seats)
            {
                foreach (Seat silent in seats.Values.Where(s => DateTime.UtcNow - s.LastPoll > Silence).ToList()) Leave(silent.Id);
                var seat = new Seat { Id = "p" + ++count, Variant = variant };
                seat.Other = seats.Values.FirstOrDefault(s => s.Variant == variant && s.Other == null);
                seats[seat.Id] = seat;
                if (seat.Other != null)
                {
                    seat.Other.Other = seat;
                    foreach (Seat s in new[] { seat.Other, seat }) s.News.Add(new JsonObject { ["connected"] = new JsonArray(seat.Other.Id, seat.Id) });
                }
                return seat.Id;
            }
        }

        IResult Poll(string participant)
        {
            lock (seats)
            {
                if (!seats.TryGetValue(participant, out Seat seat)) return Results.NotFound();
                seat.LastPoll = DateTime.UtcNow;
                string news = seat.News.ToJsonString();
                seat.News.Clear();
                if (seat.Other != null && seats.ContainsKey(seat.Other.Id) && DateTime.UtcNow - seat.Other.LastPoll > Silence) Leave(seat.Other.Id);
                return Results.Text(news, "application/json");
            }
        }

        IResult Send(string participant, string body)
        {
            lock (seats)
            {
                if (!seats.TryGetValue(participant, out Seat seat) || seat.Other == null || !seats.ContainsKey(seat.Other.Id)) return Results.NotFound();
                seat.Other.News.Add(new JsonObject { ["rpc"] = body });
                return Results.Ok();
            }
        }

        void Leave(string participant)
        {
            if (!seats.Remove(participant, out Seat seat)) return;
            if (seat.Other != null && seats.ContainsKey(seat.Other.Id)) seat.Other.News.Add(new JsonObject { ["left"] = participant });
        }
    }
}
