/*
 * Base component whose public IHandicap fields are swapped by reflection whenever HandicapMgr
 * raises OnHandicap. Each event carries a pair. On activation, any field currently holding an
 * object of handicaps[0]'s type receives handicaps[1]; on deactivation, the reverse happens. It
 * also records, per handicap, the adversary of the launching player, which handicap
 * implementations read through GetLastPlayerHandicap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Handicapable : MonoBehaviour
{
    Dictionary<string, Player> _lastPlayerHandicap;

    /// <summary>
    /// Subscribes at once if HandicapMgr exists; otherwise it polls for the manager with AddEvent.
    /// </summary>
    public virtual void Awake()
    {
        string monoBehaviourName = this.GetType().ToString();

        _lastPlayerHandicap = new Dictionary<string, Player>();

        if (HandicapMgr.Instance)
        {
            HandicapMgr.Instance.OnHandicap += OnHandicap;
        }
        else
        {
            StartCoroutine(AddEvent());
        }
    }

    public bool GetLastPlayerHandicap(string handicap, out Player player)
    {
        return _lastPlayerHandicap.TryGetValue(handicap, out player);
    }

    IEnumerator AddEvent()
    {
        while (HandicapMgr.Instance == null)
        {
            // Checks every 0.075 s; while the manager is still missing, the subscription throws
            // and the exception is swallowed. The loop ends after the first successful
            // subscription.
            yield return new WaitForSeconds(0.075f);

            try
            {
                HandicapMgr.Instance.OnHandicap += OnHandicap;
            }
            catch (System.Exception) { }
        }
    }

    protected void OnHandicap(List<IHandicap> handicaps, bool active, Player launchedPlayer, int duration)
    {
        Debug.Log("Handicap Raised");

        System.Type type = this.GetType();

        // GetFields with no flags returns public fields only, and the check below requires the
        // declared type to be exactly IHandicap.
        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo field in fields)
        {
            if (field.FieldType == typeof(IHandicap))
            {
                if (!active)
                {
                    if (field.GetValue(this).GetType() == handicaps[1].GetType())
                    {
                        field.SetValue(this, handicaps[0]);

                        // Entries are keyed by handicaps[1].ToString() and dropped when that
                        // handicap is deactivated.
                        if (_lastPlayerHandicap.ContainsKey(handicaps[1].ToString()))
                        {
                            _lastPlayerHandicap.Remove(handicaps[1].ToString());
                        }
                    }
                }
                else
                {
                    if (field.GetValue(this).GetType() == handicaps[0].GetType())
                    {
                        field.SetValue(this, handicaps[1]);

                        // Only the first launcher is kept, so a repeat activation with the entry
                        // still present leaves it unchanged; the stored value is the launcher's
                        // adversary, not the launcher.
                        if (!_lastPlayerHandicap.ContainsKey(handicaps[1].ToString()))
                        {
                            _lastPlayerHandicap.Add(handicaps[1].ToString(), launchedPlayer.GetAdversary());
                        }
                    }
                }
            }
        }
    }
}
