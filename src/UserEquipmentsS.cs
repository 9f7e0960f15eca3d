/*
 * Serializable record of one owned equipment: ids, linked spirit, owner, stat modifier, forge
 * data, rarity and new and forging flags.
 */
using System;

/// <summary>
/// UserEquipmentsS
/// </summary>
[Serializable()]
public class UserEquipmentsS
{
    public Int32 id;

    public Int32 equipmentId;

    public Int32 linkedSpirit;

    public Int32 userId;

    public StatModifier modifier;

    public String iteratorForge;

    public Boolean isNew;

    public Int32 forgedCount;

    public Int32 rarity;

    public Boolean forging;

}
