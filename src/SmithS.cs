/*
 * Serializable smith state for a user: xp, bought bonus points and their spending on xp, forge and
 * time, plus three forge slots and three end-forging strings.
 */
using System;

/// <summary>
/// SmithS
/// </summary>
[Serializable()]
public class SmithS
{
    public Int32 xp;

    public Int32 buyedBonusPoints;

    public Int32 bonusXpSpendPoints;
    public Int32 bonusForgeSpendPoints;
    public Int32 bonusTimeSpendPoints;

    public ForgeSlot forgeSlot1;
    public ForgeSlot forgeSlot2;
    public ForgeSlot forgeSlot3;

    public Int32 userId;

    public String endForgingString1;
    public String endForgingString2;
    public String endForgingString3;
}
