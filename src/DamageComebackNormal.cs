/*
 * Default damage-comeback behaviour: Init always succeeds, Execute returns its parameters
 * unchanged, and the description is empty.
 */
using UnityEngine;

public class DamageComebackNormal : IHandicap
{
    public DamageComebackNormal()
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
