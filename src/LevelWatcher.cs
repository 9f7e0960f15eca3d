/*
 * Exposes the player's current level as the watched value and has the base watcher re-check it on
 * each levelUp event, removing the same callback on unsubscribe.
 */
using System;
using UnityEngine;

public class LevelWatcher : BKWatcher.ValueWatcher
{
    public LevelWatcher(string[] attributes, Action onConditionComplete) : base(attributes, onConditionComplete)
    {
    }

    protected override float WatchingValue {
        get {
            return GameManager.instance.playerProfil.user.level.Level;
        }
    }

    protected override void SubscribeWatchingValue(Action checkComplete)
    {
        GameManager.instance.playerProfil.user.level.levelUp += checkComplete;
    }

    protected override void UnsubscribeWatchingValue(Action checkComplete)
    {
        GameManager.instance.playerProfil.user.level.levelUp -= checkComplete;
    }
}
