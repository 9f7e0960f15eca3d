/*
 * Value watchers that each compute a number for the ValueWatcher base and say when it should be
 * rechecked. Each subclass supplies WatchingValue and hooks or unhooks its events in
 * SubscribeWatchingValue and UnsubscribeWatchingValue, calling the checkComplete action it was
 * handed whenever a relevant event fires. The values come from the distinct rarities in the
 * current inventory, Jinrai events counted since subscribing, a forge count kept in PlayerPrefs,
 * accepted non-Facebook friends, or a constant.
 */
using UnityEngine;

public class EquipmentRarityCounter : BKWatcher.ValueWatcher
{
    System.Action _checkComplete;

    public EquipmentRarityCounter(string[] attributes, System.Action onConditionComplete) : base(attributes,onConditionComplete) { }

    protected override float WatchingValue
    {
        get
        {
            // One flag per Rarity value, indexed by the enum's integer value, so duplicates of a
            // rarity set the same flag.
            bool[] allRarities = new bool[System.Enum.GetValues(typeof(Rarity)).Length];
            for (int i = 0; i < GameManager.instance.userWeapons.list.Count; i++)
            {
                AssignRarity(ref allRarities, GameManager.instance.userWeapons.list[i]);
            }
            for (int i = 0; i < GameManager.instance.userShields.list.Count; i++)
            {
                AssignRarity(ref allRarities ,GameManager.instance.userShields.list[i]);
            }
            int returnint = 0;
            // Counts distinct rarities held across weapons and shields: two weapons of one rarity
            // plus a shield of another give 2.
            for (int i = 0; i < allRarities.Length; i++)
            {
                if (allRarities[i])
                    returnint++;
            }

            return returnint;
        }
    }

    void AssignRarity(ref bool[] rarityCount, UserEquipment equipment)
    {
        rarityCount[(int)equipment.rarity] = true;
    }

    protected override void SubscribeWatchingValue(System.Action checkComplete)
    {
        _checkComplete = checkComplete;
        // Both lists share one handler, and the value is rebuilt from the full lists at each
        // check, so one added item of either kind is enough to trigger a recount.
        GameManager.instance.userWeapons.UserWeaponAddedCallback += EquipmentAdded;
        GameManager.instance.userShields.UserWeaponAddedCallback += EquipmentAdded;
    }

    void EquipmentAdded(object obj, System.Exception error, object userState)
    {
        _checkComplete();
    }

    protected override void UnsubscribeWatchingValue(System.Action checkComplete)
    {
        _checkComplete = null;
        GameManager.instance.userWeapons.UserWeaponAddedCallback -= EquipmentAdded;
        GameManager.instance.userShields.UserWeaponAddedCallback -= EquipmentAdded;
    }
}

public class FightJinraiCounter : BKWatcher.ValueWatcher
{
    System.Action _checkComplete;
    /// <summary>
    /// Counts only events seen while subscribed; it is zeroed on both subscribe and unsubscribe, so
    /// the count does not carry over between subscriptions.
    /// </summary>
    int _jrLaunched = 0;

    public FightJinraiCounter(string[] attributes, System.Action onConditionComplete) : base(attributes, onConditionComplete) { }

    protected override float WatchingValue
    {
        get  { return _jrLaunched; }
    }

    protected override void SubscribeWatchingValue(System.Action checkComplete)
    {
        _jrLaunched = 0;
        _checkComplete = checkComplete;
        GoogleEvents.eventIncremented += EventIncremented;
    }

    void EventIncremented(string unicId,int steps)
    {
        GoogleEvents.GoogleEventType eventType = GoogleEvents.GetEventIdType(unicId);
        if (eventType == GoogleEvents.GoogleEventType.JinraiUsed)
        {
            // Each matching event adds exactly 1, whatever its steps value.
            _jrLaunched++;
            _checkComplete();
        }
    }

    protected override void UnsubscribeWatchingValue(System.Action checkComplete)
    {
        _jrLaunched = 0;
        _checkComplete = null;
        GoogleEvents.eventIncremented -= EventIncremented;
    }
}

public class ForgeCounter : BKWatcher.ValueWatcher
{
    System.Action _checkComplete;

    public ForgeCounter(string[] attributes, System.Action onConditionComplete) : base(attributes, onConditionComplete) { }

    protected override float WatchingValue
    {
        get {
            int forgeCount = 0;
            // A missing key means no forge has been recorded yet, giving 0.
            if (PlayerPrefs.HasKey("ForgeCount"))
                forgeCount = PlayerPrefs.GetInt("ForgeCount");
            return forgeCount;
        }
    }

    protected override void SubscribeWatchingValue(System.Action checkComplete)
    {
        _checkComplete = checkComplete;
        GoogleEvents.eventIncremented += EventIncremented;
    }

    void EventIncremented(string unicId, int steps)
    {
        GoogleEvents.GoogleEventType eventType = GoogleEvents.GetEventIdType(unicId);
        if (eventType == GoogleEvents.GoogleEventType.EquipmentForge)
        {
            // The stored count is raised before _checkComplete runs, so the check reads the new
            // value: a stored 4 becomes 5, and a missing key becomes 1.
            if (PlayerPrefs.HasKey("ForgeCount"))
            {
                int forgeCount = PlayerPrefs.GetInt("ForgeCount");
                PlayerPrefs.SetInt("ForgeCount", forgeCount+1);
            }
            else
                PlayerPrefs.SetInt("ForgeCount", 1);
            _checkComplete();
        }
    }

    protected override void UnsubscribeWatchingValue(System.Action checkComplete)
    {
        _checkComplete = null;
        GoogleEvents.eventIncremented -= EventIncremented;
    }
}

public class FriendsWatcher : BKWatcher.ValueWatcher
{
    public FriendsWatcher(string[] attributes, System.Action onConditionComplete) : base(attributes, onConditionComplete) { }

    protected override float WatchingValue
    {
        // Counts friends with no Facebook user and a positive accepted id.
        get { return GameManager.instance.friends.list.FindAll(friends => friends.fbUser == null && friends.friendAcceptedId > 0).Count; }
    }

    protected override void SubscribeWatchingValue(System.Action checkComplete)
    {
        // The base class's check action is hooked directly, so no field is needed to hold it.
        GameManager.instance.friends.friendsChanged += checkComplete;
    }

    protected override void UnsubscribeWatchingValue(System.Action checkComplete)
    {
        GameManager.instance.friends.friendsChanged -= checkComplete;
    }
}

public class GamesWatcher : BKWatcher.ValueWatcher
{
    public GamesWatcher(string[] attributes, System.Action onConditionComplete) : base(attributes, onConditionComplete) { }

    protected override float WatchingValue
    {
        // Always reports 1, and no events are hooked, so this value only changes state when the
        // base class checks it on its own.
        get { return 1; }
    }

    protected override void SubscribeWatchingValue(System.Action checkComplete)
    {
        
    }

    protected override void UnsubscribeWatchingValue(System.Action checkComplete)
    {
        
    }
}
