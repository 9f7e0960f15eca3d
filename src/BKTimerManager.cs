// Missing game type, written from its callers: the game's named timers and its clock; an object it creates checks them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BKTimerManager : MonoBehaviour
{
    private static readonly Dictionary<string, BKTimer> Timers = new Dictionary<string, BKTimer>();
    private static BKTimerManager _checker;

    private static readonly DateTime Origin = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);

    /// The clock the timers run on: the device clock, carried on by the game's real time since the first reading.
    public static DateTime GetDate()
    {
        return Origin.AddSeconds(Time.realtimeSinceStartup);
    }

    /// Creates (or replaces) the timer of that name.
    public static BKTimer CreateTimer(string name, DateTime endDate)
    {
        var timer = new BKTimer(name, endDate);
        Timers[name] = timer;
        if (_checker == null)
        {
            var go = new GameObject("BKTimerManager");
            DontDestroyOnLoad(go);
            _checker = go.AddComponent<BKTimerManager>();
        }
        return timer;
    }

    /// The timer of that name, null if there is none.
    public static BKTimer GetTimer(string name)
    {
        BKTimer timer;
        return name != null && Timers.TryGetValue(name, out timer) ? timer : null;
    }

    public static void DeleteTimer(string name)
    {
        if (name != null)
            Timers.Remove(name);
    }

    void Update()
    {
        foreach (BKTimer timer in new List<BKTimer>(Timers.Values))
            timer.Check();
    }
}
