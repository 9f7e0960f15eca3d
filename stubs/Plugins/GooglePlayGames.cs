// Stand-in for the Google Play Games plug-in (legacy 0.9.x API: GooglePlayGames, .BasicApi, .Quests, .Multiplayer): a local player signs in at once; the player's achievements and event counts are kept across starts in a file in the persistent data folder, and the achievements screen prints them; no quests exist; real-time rooms pair two players through the game server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.Quests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : UnityEngine.SocialPlatforms.ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private bool authenticated;
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        private readonly LocalQuests quests = new LocalQuests();
        private readonly LocalEvents events = new LocalEvents();
        private readonly LocalRealTime realTime = new LocalRealTime();
        private string keptFile;

        public static PlayGamesPlatform Instance
        {
            // Unlike the real plugin's Instance, every access runs Load, which rereads the file
            // only when the persistent data path has changed.
            get { if (instance == null) instance = new PlayGamesPlatform(); instance.Load(); return instance; }
        }

        // Makes it Unity's social platform (Social.ShowAchievementsUI shows its screen).
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        // Google keeps the player's achievements and event counts across starts: here a file in the persistent data folder,
        // read again when that folder changes, as PlayerPrefs are.
        private void Load()
        {
            string file = Path.Combine(UnityEngine.Application.persistentDataPath, "GooglePlayGames.json");
            if (file == keptFile) return;
            keptFile = file;
            achievements.Clear();
            events.counts.Clear();
            if (!File.Exists(file)) return;
            var kept = JsonConvert.DeserializeAnonymousType(File.ReadAllText(file), new { achievements, events = events.counts });
            foreach (var a in kept.achievements) achievements[a.Key] = a.Value;
            foreach (var e in kept.events) events.counts[e.Key] = e.Value;
        }

        internal void Save()
        {
            File.WriteAllText(keptFile, JsonConvert.SerializeObject(new { achievements, events = events.counts }, Formatting.Indented));
        }

        // The achievements screen: each achievement the game uses, with its state.
        public void ShowAchievementsUI()
        {
            UnityEngine.Debug.Log("Achievements:" + string.Concat(achievements.Values.Select(a => "\n  " + a.Name + ": " + (a.IsUnlocked ? "unlocked" : "locked") + " (" + a.CurrentSteps + "/" + a.TotalSteps + " steps)")));
        }

        public IQuestsClient Quests { get { return quests; } }
        public IEventsClient Events { get { return events; } }
        public IRealTimeMultiplayerClient RealTime { get { return realTime; } }

        // No network: the local player is signed in at once.
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            authenticated = true;
            if (callback != null) callback(true);
        }

        public bool IsAuthenticated() { return authenticated; }

        // An achievement the game names is created on first use as a one-step achievement.
        public Achievement GetAchievement(string achievementId)
        {
            Achievement a;
            if (!achievements.TryGetValue(achievementId, out a))
            {
                a = new Achievement { Id = achievementId, Name = achievementId, Description = string.Empty, TotalSteps = 1 };
                achievements[achievementId] = a;
            }
            return a;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            Achievement a = GetAchievement(achievementId);
            // Steps are capped at TotalSteps; since achievements created here have one step, any
            // positive increment unlocks them, whereas the real step count comes from the game's
            // Play Console setup and progress goes to Google's servers rather than a local file.
            a.CurrentSteps = Math.Min(a.TotalSteps, a.CurrentSteps + steps);
            a.IsUnlocked = a.CurrentSteps >= a.TotalSteps;
            Save();
            if (callback != null) callback(authenticated);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Achievement a = GetAchievement(achievementId);
            a.CurrentSteps = Math.Max(a.CurrentSteps, (int)Math.Round(a.TotalSteps * Math.Min(progress, 100.0) / 100.0));
            a.IsUnlocked = a.CurrentSteps >= a.TotalSteps;
            Save();
            if (callback != null) callback(authenticated);
        }
    }

    // Quests live on Google's servers: none exist here, so a fetch finds nothing and accepting or claiming fails.
    public class LocalQuests : IQuestsClient
    {
        public void Fetch(DataSource source, string questId, Action<ResponseStatus, IQuest> callback)
        {
            callback(ResponseStatus.InternalError, null);
        }

        public void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback)
        {
            callback(ResponseStatus.Success, new List<IQuest>());
        }

        public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
        {
            callback(QuestAcceptStatus.QuestNotStarted, quest);
        }

        public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
        {
            callback(QuestClaimMilestoneStatus.MilestoneClaimFailed, null, milestone);
        }
    }

    public class LocalEvents : IEventsClient
    {
        public readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

        // Counts the event, kept with the achievements.
        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            ulong c;
            counts.TryGetValue(eventId, out c);
            counts[eventId] = c + stepsToIncrement;
            PlayGamesPlatform.Instance.Save();
        }
    }

    // Real-time rooms through the game server's /realtime calls at Server (the host sets it from its --server setting): the server
    // pairs two players who asked with the same variant; a thread asks it for news and hands them to the frame loop, where the
    // listener hears the room connect and the other leave, and PhotonView gets the other's RPCs. A player alone stays waiting.
    // The invitation screen and the API's own messages are not carried (the game's fight talks through PhotonView).
    public class LocalRealTime : IRealTimeMultiplayerClient
    {
        public static string Server;
        /// <summary>
        /// Ask blocks its caller for up to five seconds per call, so CreateQuickGame and LeaveRoom
        /// block the frame loop, unlike the real plugin, whose room calls return at once and answer
        /// through the listener.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private volatile string seat;
        private Participant self = new Participant("local-participant");
        private readonly List<Participant> connected = new List<Participant>();
        private RealTimeMultiplayerListener listener;

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            // A second call first leaves the current room, so the old listener hears OnLeftRoom.
            LeaveRoom();
            // With no Server, or if the join call fails, the listener hears nothing, where the
            // real plugin reports failure through OnRoomConnected(false).
            if (Server == null) return;
            this.listener = listener;
            // minOpponents and maxOpponents are ignored: the server pairs exactly two players by
            // variant, while the real plugin honours the opponent counts.
            string mine = Ask(HttpMethod.Post, "join?variant=" + variant, null);
            if (mine == null) return;
            self = new Participant(mine);
            seat = mine;
            listener.OnRoomSetupProgress(50f);
            new Thread(() => Poll(mine)) { IsBackground = true }.Start();
        }

        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { }
        public List<Participant> GetConnectedParticipants() { return new List<Participant>(connected); }
        public Participant GetSelf() { return self; }
        public bool IsRoomConnected() { return connected.Count > 1; }

        public void LeaveRoom()
        {
            string left = seat;
            if (left == null) return;
            seat = null;
            connected.Clear();
            Ask(HttpMethod.Post, "leave?participant=" + left, null);
            RealTimeMultiplayerListener told = listener;
            Engine.Post(() => told.OnLeftRoom());
        }

        public void SendMessage(bool reliable, string participantId, byte[] data) { }
        public void SendMessageToAll(bool reliable, byte[] data) { }

        // An RPC for the room's other member (PhotonView's text).
        internal void SendRpc(string text)
        {
            if (seat != null) Ask(HttpMethod.Post, "send?participant=" + seat, text);
        }

        private void Poll(string mine)
        {
            // The loop runs every 30 ms until LeaveRoom or a new room changes seat; each posted
            // item checks seat again, so news that arrives after leaving is dropped.
            while (seat == mine)
            {
                string news = Ask(HttpMethod.Get, "poll?participant=" + mine, null);
                foreach (JObject item in news == null ? new JArray() : JArray.Parse(news))
                    Engine.Post(() => { if (seat == mine) Tell(item); });
                Thread.Sleep(30);
            }
        }

        private void Tell(JObject item)
        {
            if (item["connected"] != null)
            {
                // IsRoomConnected needs more than one connected participant.
                connected.AddRange(item["connected"].Select(id => new Participant((string)id)));
                listener.OnRoomSetupProgress(100f);
                listener.OnRoomConnected(true);
            }
            else if (item["left"] != null)
            {
                connected.RemoveAll(p => p.ParticipantId == (string)item["left"]);
                listener.OnPeersDisconnected(new[] { (string)item["left"] });
            }
            else PhotonView.Receive((string)item["rpc"]);
        }

        private static string Ask(HttpMethod method, string call, string body)
        {
            try
            {
                HttpResponseMessage answer = http.Send(new HttpRequestMessage(method, Server + "/realtime/" + call) { Content = body == null ? null : new StringContent(body) });
                return answer.IsSuccessStatusCode ? answer.Content.ReadAsStringAsync().Result : null;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("real-time room: " + call + ": " + e.GetBaseException().Message);
                return null;
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsIncremental { get; set; }
        public bool IsUnlocked { get; set; }
        public int CurrentSteps { get; set; }
        public int TotalSteps { get; set; }
    }

    public enum ResponseStatus
    {
        Success = 1,
        InternalError = -2
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestState
    {
        Open = 2,
        Accepted = 3,
        Completed = 4
    }

    [Flags]
    public enum QuestFetchFlags
    {
        All = -1
    }

    public enum QuestAcceptStatus
    {
        Success,
        QuestNotStarted
    }

    public enum QuestClaimMilestoneStatus
    {
        Success,
        MilestoneClaimFailed
    }

    public interface IQuestMilestone
    {
        string EventId { get; }
        ulong CurrentCount { get; }
        ulong TargetCount { get; }
        byte[] CompletionRewardData { get; }
    }

    public interface IQuest
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        string IconUrl { get; }
        QuestState State { get; }
        IQuestMilestone Milestone { get; }
    }

    public interface IQuestsClient
    {
        void Fetch(DataSource source, string questId, Action<ResponseStatus, IQuest> callback);
        void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback);
        void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback);
        void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback);
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public Participant(string participantId)
        {
            ParticipantId = participantId;
        }

        public string ParticipantId { get; private set; }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        bool IsRoomConnected();
        void LeaveRoom();
        void SendMessage(bool reliable, string participantId, byte[] data);
        void SendMessageToAll(bool reliable, byte[] data);
    }
}
