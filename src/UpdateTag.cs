// Missing game type, written from its callers: which parts of the player's profile a commit sends (flags: UserPassiveBonusS holds one value).
using System;

[Flags]
public enum UpdateTag
{
    None = 0,
    Gems = 1 << 0,
    JinraiParchment = 1 << 1,
    BattlePoint = 1 << 2,
    InventoryWeapons = 1 << 3,
    InventoryShields = 1 << 4,
    ForgeScrap = 1 << 5,
    Rank = 1 << 6,
    totalBattles = 1 << 7,
    Runes = 1 << 8,
    Energy = 1 << 9,
    SpiritRune = 1 << 10,
    PassiveBonus = 1 << 11,
    Level = 1 << 12
}
