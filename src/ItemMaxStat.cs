/*
 * Reports 1 or 0 to the base watcher, depending on whether any owned weapon or shield has all its
 * non-Attack, non-Defense stats at their maximum range. Subscribing hooks the forge event stream.
 * Each EquipmentForge event recomputes the flag, then calls the stored check callback so the base
 * class rereads WatchingValue. Unsubscribing clears the callback and detaches the handler.
 */
using System;
using UnityEngine;
using System.Linq;

public class ItemMaxStat : BKWatcher.ValueWatcher
{
    private Action _checkComplete;
    /// <summary>
    /// Starts false, so the watched value reads 0 until the first forge event after subscription.
    /// </summary>
    private bool _maxStat = false;

    public ItemMaxStat(string[] attributes, Action onConditionComplete) : base(attributes, onConditionComplete)
    {
    }

    protected override float WatchingValue {
        get {
            return _maxStat ? 1 : 0;
        }
    }

    protected override void SubscribeWatchingValue(Action checkComplete)
    {
        _checkComplete = checkComplete;
        GoogleEvents.eventIncremented += EventIncremented;
    }

    /// <summary>
    /// Events of other types are ignored, so the flag only changes after a forge.
    /// </summary>
    private void EventIncremented(string unicId, int steps)
    {
        GoogleEvents.GoogleEventType type = GoogleEvents.GetEventIdType(unicId);
        if (type == GoogleEvents.GoogleEventType.EquipmentForge)
        {
            _maxStat = CheckMaxStat();
            _checkComplete();
        }
    }

    /// <summary>
    /// Weapons are scanned first, and shields only when no weapon qualifies; the first qualifying
    /// item ends the search.
    /// </summary>
    private bool CheckMaxStat()
    {
        bool value = false;
        for (int i=0; i<GameManager.instance.userWeapons.list.Count; i++)
        {
            if (CheckMaxStat(GameManager.instance.userWeapons.list[i]))
            {
                value = true;
                break;
            }
        }
        if (!value)
        {
            for (int i = 0; i < GameManager.instance.userShields.list.Count; i++)
            {
                if (CheckMaxStat(GameManager.instance.userShields.list[i]))
                {
                    value = true;
                    break;
                }
            }
        }        
        return value;
    }

    /// <summary>
    /// Attack and Defense never disqualify an item. For example, stats Attack 5 and Crit 10 with a
    /// Crit max of 10 give true. An item with no stats gives false.
    /// </summary>
    private bool CheckMaxStat(UserEquipment userEquipment)
    {
        bool value = true;
        StatModifierStruct[] statModifierStruct = userEquipment.statModifier.GetStatsStruct().ToArray();
        if (statModifierStruct.Length == 0)
        {
            return false;
        }
        for (int i = 0; i < statModifierStruct.Length; i++)
        {
            if (statModifierStruct[i].modifierType != StatModifier.ModifierType.Attack &&
                statModifierStruct[i].modifierType != StatModifier.ModifierType.Defense &&
                statModifierStruct[i].statValue != userEquipment.GetModifierRange(statModifierStruct[i].modifierType).maxRange)
            {
                value = false;
                break;
            }
        }
        return value;
    }

    protected override void UnsubscribeWatchingValue(Action checkComplete)
    {
        _checkComplete = null;
        GoogleEvents.eventIncremented -= EventIncremented;
    }
}
