// Missing game type, written from its callers: the two kinds of equipment.
public enum EquipmentType
{
    Weapon,
    Shield,

    // Skewed spellings used by SpiritSelectorDetails.
    eWeapon = Weapon,
    eShield = Shield
}
