// Stand-in for the Google Play Games plug-in (legacy 0.9.x API: GooglePlayGames, .BasicApi, .Quests, .Multiplayer): a local player signs in at once; achievements and events are kept in memory; no quests exist.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.Quests;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private bool authenticated;
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        private readonly LocalQuests quests = new LocalQuests();
        private readonly LocalEvents events = new LocalEvents();
        private readonly LocalRealTime realTime = new LocalRealTime();

        public static PlayGamesPlatform Instance
        {
            get { if (instance == null) instance = new PlayGamesPlatform(); return instance; }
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
            a.CurrentSteps = Math.Min(a.TotalSteps, a.CurrentSteps + steps);
            a.IsUnlocked = a.CurrentSteps >= a.TotalSteps;
            if (callback != null) callback(authenticated);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Achievement a = GetAchievement(achievementId);
            a.CurrentSteps = Math.Max(a.CurrentSteps, (int)Math.Round(a.TotalSteps * Math.Min(progress, 100.0) / 100.0));
            a.IsUnlocked = a.CurrentSteps >= a.TotalSteps;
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

        // Counts the event.
        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            ulong c;
            counts.TryGetValue(eventId, out c);
            counts[eventId] = c + stepsToIncrement;
        }
    }

    // Real-time rooms need Google's servers: nothing connects and the listener is never called.
    internal class LocalRealTime : IRealTimeMultiplayerClient
    {
        private readonly Participant self = new Participant("local-participant");

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { }
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) { }
        public List<Participant> GetConnectedParticipants() { return new List<Participant>(); }
        public Participant GetSelf() { return self; }
        public bool IsRoomConnected() { return false; }
        public void LeaveRoom() { }
        public void SendMessage(bool reliable, string participantId, byte[] data) { }
        public void SendMessageToAll(bool reliable, byte[] data) { }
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
