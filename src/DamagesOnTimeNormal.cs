/*
 * Default counterpart of the damage-over-time handicap: Init always succeeds, Execute returns its
 * parameters untouched, and the description is empty.
 */
using UnityEngine;

public class DamagesOnTimeNormal : IHandicap
{
    public DamagesOnTimeNormal()
    {

    }

    public bool Init(string[] parameters, int duration, Player player)
    {

        return true;
    }

    public object[] Execute(object[] parameters, Handicapable currentObject)
    {
        return parameters;
    }
    public string GetDescription()
    {
        return string.Empty;
    }
}
