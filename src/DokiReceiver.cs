/*
 * Receives doki handicaps. After a short delay it installs DokiNormal as the current behaviour and
 * listens to HandicapMgr. When an activated handicap pair contains a type matching the current
 * behaviour, it runs that behaviour against the DokiManager of the launching player's adversary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DokiReceiver : Handicapable
{
    public IHandicap dokiHandicap;

    private Player _lastPlayerLaunchedHandicap;

	// Use this for initialization
	IEnumerator Start ()
    {
        // This wait runs after Awake, where the base class may already have hooked its
        // reflection-based handler to the same event; that handler can replace this public
        // IHandicap field before OnRaisedHandicap compares types.
        yield return new WaitForSeconds(0.1f);
        //Share the same method for both doki (normal and poussé)
        dokiHandicap = new DokiNormal();

        if (HandicapMgr.Instance)
        {
            HandicapMgr.Instance.OnHandicap += OnRaisedHandicap;
        }
    }
	
    private void OnRaisedHandicap(List<IHandicap> handicaps, bool active, Player launchedPlayer, int duration)
    {
        if (active)
        {
            // Reads indexes 0 and 1, so the list needs at least two entries; types are matched by
            // their full name strings.
            if (handicaps[0].GetType().ToString() == dokiHandicap.GetType().ToString() ||
                handicaps[1].GetType().ToString() == dokiHandicap.GetType().ToString())
            {
                _lastPlayerLaunchedHandicap = launchedPlayer;

                dokiHandicap.Execute(new object[] {
                FighterManager.instance.Fighters[(int)_lastPlayerLaunchedHandicap.GetAdversary()].DokiManager
                }, this);
            }
        }
    }

    void ExecuteHandicap()
    {
        // Reruns the behaviour for the last stored launcher; before any activation, that is the
        // default Player.
        dokiHandicap.Execute(new object[] {
                FighterManager.instance.Fighters[(int)_lastPlayerLaunchedHandicap.GetAdversary()].DokiManager
                }, this);
    }
}
