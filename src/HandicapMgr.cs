// Missing game type, written from its callers: raises the jinrai handicaps. Every Handicapable (and the life bars)
// listens to OnHandicap: active swaps its "Normal" IHandicap fields for the "Handicap" variant, inactive swaps them back
// once the handicap's duration (in fight slots) is over.
using System.Collections.Generic;
using UnityEngine;

public class HandicapMgr : MonoBehaviour
{
    public delegate void HandicapHandler(List<IHandicap> handicaps, bool active, Player launchedPlayer, int duration);

    public static HandicapMgr Instance;

    // True while a handicap launch is shown; the next symbol choice waits for it.
    public static bool LaunchingHandicap;

    public event HandicapHandler OnHandicap;

    // Time the launch of a handicap is shown.
    public float launchTime = 1.5f;

    private class RaisedHandicap
    {
        public List<IHandicap> handicaps;
        public Player launchedPlayer;
        public int duration;
        public int slotsLeft;
    }

    private readonly List<RaisedHandicap> _raised = new List<RaisedHandicap>();

    void Awake()
    {
        Instance = this;
        LaunchingHandicap = false;
    }

    void Start()
    {
        if (RoundSetter.instance != null)
            RoundSetter.instance.slotEnded += OnSlotEnded;
    }

    /// handicaps: { the Normal variant, the Handicap variant }; launchedPlayer: the jinrai's caster.
    public void RaiseHandicap(List<IHandicap> handicaps, bool active, int duration, Player launchedPlayer)
    {
        if (active)
            _raised.Add(new RaisedHandicap { handicaps = handicaps, launchedPlayer = launchedPlayer, duration = duration, slotsLeft = Mathf.Max(1, duration) });
        if (OnHandicap != null)
            OnHandicap(handicaps, active, launchedPlayer, duration);
    }

    /// Shows the launch of a handicap before the next slot starts.
    public void ExecuteHandicapLate()
    {
        LaunchingHandicap = true;
        CancelInvoke("EndLaunching");
        Invoke("EndLaunching", launchTime);
    }

    void EndLaunching()
    {
        LaunchingHandicap = false;
    }

    /// The handicap's roll failed for the jinrai of that player.
    public void ThrowFail(Player player)
    {
        Debug.Log("HandicapMgr: the handicap launched by " + player + " failed.");
    }

    /// A player handicapped by his opponent cures himself with a handicap jinrai instead of handicapping back:
    /// ends the handicaps aimed at him; true when there was one.
    public bool CheckCure(Player player)
    {
        List<RaisedHandicap> cured = _raised.FindAll(h => h.launchedPlayer == player.GetAdversary());
        foreach (RaisedHandicap handicap in cured)
            End(handicap);
        return cured.Count > 0;
    }

    void OnSlotEnded(int slot)
    {
        foreach (RaisedHandicap handicap in _raised.ToArray())
        {
            if (--handicap.slotsLeft <= 0)
                End(handicap);
        }
    }

    void End(RaisedHandicap handicap)
    {
        _raised.Remove(handicap);
        RaiseHandicap(handicap.handicaps, false, handicap.duration, handicap.launchedPlayer);
    }

    void OnDestroy()
    {
        if (RoundSetter.instance != null)
            RoundSetter.instance.slotEnded -= OnSlotEnded;
        Instance = null;
        LaunchingHandicap = false;
    }
}
