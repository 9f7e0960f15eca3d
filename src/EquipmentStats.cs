using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EquipmentStats : MultiItemSO {

    public List<EquipmentStat> list = new List<EquipmentStat>();

    public override void Add(BaseC item)
    {
    }

    public override void Remove(BaseC item)
    {
    }

    /// <summary>
    /// Extract a modifierRage from an equipment identified by its type and rarity
    /// </summary>
    /// <param name="equipmentType"></param>
    /// <param name="rarity"></param>
    /// <param name="modifier"></param>
    /// <returns></returns>
    public StatModifierRange GetModifierRange(EquipmentType equipmentType, Rarity rarity, StatModifier.ModifierType modifier)
    {
        // Find returns null when nothing matches, and the next line then throws
        // NullReferenceException. Single throws if there are zero or several ranges of this type.
        EquipmentStat stat = list.Find(e => e.equipmentType == equipmentType && e.rarity == rarity);
        StatModifierRange range = stat.statModifierRanges.Single(smr=>smr.modifierType == modifier);

        return range;
    }

    /// <summary>
    /// Extract ange of all modifiers from an equipment identified by its type and rarity
    /// </summary>
    /// <param name="equipmentType"></param>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public StatModifierRange[] GetModifiers(EquipmentType equipmentType, Rarity rarity)
    {
        EquipmentStat stat = list.Find(e => e.equipmentType == equipmentType && e.rarity == rarity);

        // Returns the stored array itself, so a caller's edits change this data.
        return stat.statModifierRanges;
    }

    /// <summary>
    /// Returns a default modifier for all different modifierType
    /// </summary>
    /// <param name="equipmentType"></param>
    /// <returns></returns>
    public StatModifierRange[] GetDefaultModifier(EquipmentType equipmentType)
    {
        // One entry for each ModifierType, in the order Enum.GetValues returns them.
        StatModifierRange[] modifiers = new StatModifierRange[System.Enum.GetValues(typeof(StatModifier.ModifierType)).Length];

        int z = 0;
        foreach (StatModifier.ModifierType type in System.Enum.GetValues(typeof(StatModifier.ModifierType)))
        {
            modifiers[z] = new StatModifierRange();
            modifiers[z].modifierType = type;

            //Only one modifier with Attack type and an array of Attack type can be instantiate at equipments and it is only for this instance :
            //modifiers maximum is 1+11
            if ((type == StatModifier.ModifierType.Attack && equipmentType == EquipmentType.Weapon) ||
                (type == StatModifier.ModifierType.Defense && equipmentType == EquipmentType.Shield))
            {
                // Weapon Attack is fixed at 4..4 and Shield Defense at 1..1. Every other pair,
                // including other equipment types, gets 0..0.
                if (equipmentType == EquipmentType.Weapon)
                {
                    modifiers[z].minRange = 4;
                    modifiers[z].maxRange = 4;
                }
                else
                {
                    modifiers[z].minRange = 1;
                    modifiers[z].maxRange = 1;
                }
            }
            else
            {
                modifiers[z].minRange = 0;
                modifiers[z].maxRange = 0;
            }
            z++;
        }

        return modifiers;
    }

    /// <summary>
    /// Builds modifier array following rarity and rand
    /// </summary>
    /// <param name="equipmentType"></param>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public StatModifierRange[] GetRandomModifiers(EquipmentType equipmentType, Rarity rarity)
    {
        //Get ranges
        EquipmentStat stat = list.Find(e => e.equipmentType == equipmentType && e.rarity == rarity);
        //Create ONLY one default base for attack or defense
        List<StatModifierRange> modifiers = new List<StatModifierRange>();
        // Entry 0 is always added as the base, whatever the rarity. A missing stat entry throws
        // here.
        modifiers.Add(stat.statModifierRanges[0]);

        //Everything else will be modifier
        //Number of modifier, same as the equipment rarity
        int modifierCount = (int)rarity;
        // The number of extra modifiers is the numeric value of the rarity, so 0 returns only the
        // base.
        if (modifierCount == 0)
            return modifiers.ToArray();
        //Number of available types, trapped here !! : if new statModifier.ModifierType is added to the list, this "11" should be changed too! (see GetDefaultModifier)
        int modifierTypeMax = 11;
        //First modifier will always be base, first real modifier index start at 1
        int[] randomIndexes = GetRandomIndexes(modifierCount, modifierTypeMax, 1, stat.statModifierRanges);

        if (randomIndexes == null) return modifiers.ToArray();

        for (int i = 0; i < randomIndexes.Length; i++)
        {
            //Extract modifier based on random index that is pre calculated
            modifiers.Add(stat.statModifierRanges[randomIndexes[i]]);
        }
        return modifiers.ToArray();
    }

    /// <summary>
    /// Returns an array of indexes based on modifier markup and following the equpiment rarity
    /// </summary>
    /// <param name="count"></param>
    /// <param name="maxIndexes"></param>
    /// <param name="start"></param>
    /// <param name="modifierRanges"></param>
    /// <returns></returns>
    private int[] GetRandomIndexes(int count, int maxIndexes, int start, StatModifierRange[] modifierRanges)
    {
        List<int> indexes = new List<int>();
        // Counts the non-null ranges between start and maxIndexes inclusive. Example: start 1 and
        // max 11 give up to 11 candidates.
        int available = Enumerable.Range(start, maxIndexes - start + 1).Count(i => !modifierRanges[i].IsNull());
        do
        {
            // The integer Random.Range excludes its max, so the +1 makes maxIndexes drawable.
            int rand = UnityEngine.Random.Range(start, maxIndexes + 1);
            if (!indexes.Contains(rand) && !modifierRanges[rand].IsNull())
            {
                indexes.Add(rand);
            }

        }
        while (indexes.Count < count && indexes.Count < available);

        return indexes.ToArray();
    }

}
