/*
 * Handicap that, with a probability rolled once in Init, sends comeback damage to the adversary of
 * the player named in the Execute parameters. When the roll failed or the recorded player does not
 * match, it puts a DamageComebackNormal back on the LifeFighter and runs that instead.
 */
using UnityEngine;

public class DamageComebackHandicap : IHandicap
{
    bool success;
    int _duration;

    public DamageComebackHandicap()
    {

    }

    public bool Init(string[] parameters, int duration, Player player)
    {
        float probability = 0;

        if (float.TryParse(parameters[0], out probability))
        {
            // Range(0, 100) on ints yields 0 to 99, so the parsed value reads as a percentage: 30
            // succeeds on 30 of the 100 values. A parse error only logs, leaves success false and
            // skips ThrowFail.
            success = UnityEngine.Random.Range(0, 100) < probability;

            if (!success)
                HandicapMgr.Instance.ThrowFail(player);
        }
        else
        {
            Debug.LogError("UnlockSymbolHandicap:Init: Can't parse \"" + parameters[0] + "\" to float...");
        }

        _duration = duration;

        return success;
    }

    public object[] Execute(object[] parameters, Handicapable currentObject)
    {
        // Parameters are positional: the player as int, the damage amount, the PointState as int,
        // and the comeback flag.
        Player launchedPlayer = (Player)(int)parameters[0];

        Player lastPlayerHandicap;

        // Reads the player that Handicapable recorded for this handicap; when no entry exists, the
        // default Player is compared instead.
        currentObject.GetLastPlayerHandicap("DamageComebackHandicap", out lastPlayerHandicap);

        //Check if comeback can be perform
        if (lastPlayerHandicap == launchedPlayer.GetAdversary() && success)
        {
            float amount = (float)parameters[1];
            ComboManager.PointState state = (ComboManager.PointState)(int)parameters[2];
            bool comeback = (bool)parameters[3];

            FighterManager.instance.Fighters[(int)launchedPlayer.GetAdversary()].LifeFighter.MakeDamages(amount, state, comeback);
        }
        else
        {
            ((LifeFighter)currentObject).damageComeback = new DamageComebackNormal();
            ((LifeFighter)currentObject).damageComeback.Execute(parameters, currentObject);
        }

        return parameters;
    }

    public string GetDescription()
    {
        return TranslationManager.GetTranslationStatic("DamageComebackHandicap", "HandicapDescription");
    }
}
