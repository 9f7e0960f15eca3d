// Missing game type, written from its callers: one non-zero stat of a StatModifier, as the equipment screens list it.
using System;

[Serializable]
public struct StatModifierStruct
{
    public StatModifier.ModifierType modifierType;
    public int statValue;
    public string statString;
    public int ID;

    public StatModifierStruct(StatModifier.ModifierType modifierType, int statValue)
    {
        this.modifierType = modifierType;
        this.statValue = statValue;
        this.statString = (statValue > 0 ? "+" : string.Empty) + statValue + " " + new StatModifierRange() { modifierType = modifierType }.ToString();
        this.ID = (int)modifierType;
    }

    /// Whether the stat has reached the top of its range for that equipment type and rarity.
    public bool IsStatMax(EquipmentType equipmentType, Rarity rarity)
    {
        Equipments set = equipmentType == EquipmentType.Weapon ? GameManager.instance.weapons : GameManager.instance.shields;
        if (set == null || set.stats == null)
            return false;
        StatModifierRange range = set.stats.GetModifierRange(equipmentType, rarity, modifierType);
        return range != null && statValue >= range.maxRange;
    }
}
