/*
 * Serializable BaseC record of a user's spirit: its skin, equipped shield and weapon ids, and
 * three jinrai slots.
 */
using System;

/// <summary>
/// UserSpiritsS
/// </summary>
[Serializable()]
public class UserSpiritsS : BaseC
{
    public Int32 userId;

    public Int32 spiritId;

    public Int32 spiritSkinId;

    public Int32 shieldId;

    public Int32 weaponId;

    public Int32 jinraiIdSlot1;

    public Int32 jinraiIdSlot2;

    public Int32 jinraiIdSlot3;
}
