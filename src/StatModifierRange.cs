/*
 * Pairs a modifier type with a min and max range and gives it a readable label. IsNull treats a
 * range from 0 to 0 as empty, and ToString maps each listed modifier type to a display name. For
 * None or any unlisted type, it falls back to the default object string.
 */
using System;

using UnityEngine;


[System.Serializable]
public class StatModifierRange
{
    public StatModifier.ModifierType modifierType;
    public int minRange;
    public int maxRange;

    /// <summary>
    /// Check if minRange and maxRange are equal 0
    /// </summary>
    /// <returns>return true if  minRange and maxRange == 0 </returns>
    public bool IsNull()
    {
        // Ranges such as -3 to 3 or 0 to 5 are not null; only a range with both bounds at zero
        // counts.
        return this.minRange == 0 && this.maxRange == 0;
    }

    // This is the ToString implementation for the class instance.
    public override string ToString()
    {
        // The label depends only on modifierType; the range values never appear in it, so two
        // ranges of the same type print the same text.
        switch (modifierType)
        {
            case StatModifier.ModifierType.Health:
                return "Max Health";
            case StatModifier.ModifierType.Attack:
                return "Attack";
            case StatModifier.ModifierType.Defense:
                return "Defense";
            case StatModifier.ModifierType.DokiLvl:
                return "Max Doki";
            case StatModifier.ModifierType.DokiGen:
                return "Doki Generation";
            case StatModifier.ModifierType.JRAtkPow:
                return "Jinrai Atk Power";
            case StatModifier.ModifierType.JRDefPow:
                return "Jinrai Def Power";
            case StatModifier.ModifierType.JRMagPow:
                return "Jinrai Mag Power";
            case StatModifier.ModifierType.DokiAtkCost:
                return "Doki Atk Cost";
            case StatModifier.ModifierType.DokiDefCost:
                return "Doki Def Cost";
            case StatModifier.ModifierType.DokiMagCost:
                return "Doki Mag Cost";
            case StatModifier.ModifierType.PaperRes:
                return "Paper Resistance";
            case StatModifier.ModifierType.RockRes:
                return "Rock Resistance";
            case StatModifier.ModifierType.ScissorsRes:
                return "Scissors Resistance";
            case StatModifier.ModifierType.PercentCurHealth:
                return "Current Health";
            case StatModifier.ModifierType.None:
                return base.ToString();
            default:
                return base.ToString();
        }

    }
}
