// Missing game type, written from its callers: item of EquipmentStats, the stat ranges of one equipment type at one rarity.
// statModifierRanges[0] is the base stat (Attack for a weapon, Defense for a shield); the others are the random extra stats.
using System;

[Serializable]
public class EquipmentStat : BaseC
{
    public EquipmentType equipmentType;
    public Rarity rarity;
    public StatModifierRange[] statModifierRanges = new StatModifierRange[0];
}
