// Missing game type, written from its callers: a count of runes of one spirit (chest loot, rune spending).
using System;

[Serializable]
public class SpiritRune
{
    public int id;
    public int count;
}
