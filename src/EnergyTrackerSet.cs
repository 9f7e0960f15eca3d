/*
 * Wraps a single EnergyTracker as a BaseSO; restore, commit and update are all empty, so the
 * tracker changes only by direct assignment.
 */
using System;
using UnityEngine;

public class EnergyTrackerSet : BaseSO
{
    public EnergyTracker tracker;

    protected override void RestoreSet(object so)
    {
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
    }

    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
    }
}
