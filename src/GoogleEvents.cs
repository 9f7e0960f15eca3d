// Missing game type, written from its callers: the game's Google Play Games events; each increment is recorded with Google Play Games
// and told to the listeners (achievement watchers, quests). On each scene load it listens to the scene's IGoogleEvent screens.
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;

public class GoogleEvents : MonoBehaviour
{
    public enum GoogleEventType
    {
        EnergySended,
        EquipmentForge,
        EquipmentRecycle,
        FacebookSynch,
        JinraiBuyed,
        JinraiUpgraded,
        JinraiUsed,
        PlayFriendVSGame,
        SkinBuyed,
        SpiritBuyed
    }

    /// Raised with the event's id and the steps added.
    public static event Action<string, int> eventIncremented;

    /// The Play Games event id of an event type (the ids are the type names here).
    static string GetEventId(GoogleEventType eventType)
    {
        return eventType.ToString();
    }

    /// The type of an event id; an id of no game event gives a value outside the enum.
    public static GoogleEventType GetEventIdType(string eventId)
    {
        GoogleEventType eventType;
        return Enum.TryParse(eventId, out eventType) ? eventType : (GoogleEventType)(-1);
    }

    public static void IncrementEvent(GoogleEventType eventType, uint steps)
    {
        string eventId = GetEventId(eventType);

        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            PlayGamesPlatform.Instance.Events.IncrementEvent(eventId, steps);
        }

        if (eventIncremented != null)
        {
            eventIncremented(eventId, (int)steps);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        foreach (IGoogleEvent screen in FindObjectsOfType<MonoBehaviour>().OfType<IGoogleEvent>())
            screen.checkGoogleEvent += (eventType, steps) =>
            {
                if (screen.CheckEventCompleted(eventType))
                    IncrementEvent(eventType, (uint)steps);
            };
    }
}
