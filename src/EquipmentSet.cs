// Missing game type, written from its callers: item of EquipmentSets, a weapon and a shield that give a bonus when worn together at the same rarity.
using System;
using UnityEngine;

[Serializable]
public class EquipmentSet : BaseC
{
    public int weaponID;
    public int shieldID;
    // Set bonus per rarity (index = (int)Rarity).
    public StatModifier[] statsByRarity = new StatModifier[0];

    /// A copy of the bonus for that rarity (callers change its flags), null if the set gives none.
    public StatModifier GetStats(Rarity rarity)
    {
        if (statsByRarity == null || statsByRarity.Length == 0)
            return null;
        StatModifier stats = statsByRarity[Mathf.Clamp((int)rarity, 0, statsByRarity.Length - 1)];
        return stats != null ? stats.Clone() : null;
    }

    public string GetName()
    {
        return TranslationManager.GetTranslationStatic(name, "EquipmentSets");
    }
}
