/*
 * Damage-over-time handicap: Execute applies a fixed amount parsed in Init once per change of the
 * fight's current slot, aimed at the player recorded for this handicap on the Handicapable. The
 * description fills in the amount and the slots elapsed since the last Execute.
 */
using UnityEngine;

public class DamagesOnTimeHandicap : IHandicap
{
    Player _lastPlayer;
    int _duration;
    float dot = -1f;

    int _lastSlot = -1;

    public DamagesOnTimeHandicap()
    {

    }

    public bool Init(string[] parameters, int duration, Player player)
    {
        // On a parse failure TryParse leaves dot at 0, so the ticks still run but deal no damage.
        if (!float.TryParse(parameters[0], out dot))
        {
            Debug.LogError("UnlockSymbolHandicap:Init: Can't parse \"" + parameters[0] + "\" to float...");
        }

        _duration = duration;

        return true;
    }

    public object[] Execute(object[] parameters, Handicapable currentObject)
    {
        if (FightSystem.instance.CurrentSlot != _lastSlot)
        {
            // The first call only records the slot; for example, calls at slots 3, 3 and 4 deal
            // damage once, on the move to 4.
            if (_lastSlot != -1)
            {
                currentObject.GetLastPlayerHandicap("DamagesOnTimeHandicap", out _lastPlayer);

                FighterManager.instance.Fighters[(int)_lastPlayer].LifeFighter.MakeDamages(dot, ComboManager.PointState.Damage, true);
            }
        }

        _lastSlot = FightSystem.instance.CurrentSlot;

        return null;
    }

    public string GetDescription()
    {
        string description = TranslationManager.GetTranslationStatic("DamagesOnTimeHandicap", "HandicapDescription");

        description = description.Replace("%value%", Mathf.Abs(dot).ToString());
        description = description.Replace("%turn%", (FightSystem.instance.CurrentSlot - _lastSlot).ToSpaceString());

        return description;
    }
}
