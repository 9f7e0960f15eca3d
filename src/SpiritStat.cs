/*
 * Per-spirit stat caps with plain getters, and a + operator that merges two stat sets.
 */
using UnityEngine;
[System.Serializable]
public class SpiritStat : BaseC
{
    public int spiritId;
    public int maxLevel;      //max level
    public int maxHealth;
    public int maxAttack;
    public int maxDefense;
    public int maxDokiGen;
    public int maxDokiLevel;
    public bool isEvent;

    public int GetHealth()
    {
        return maxHealth;
    }
    public int GetAttack()
    {
        return maxAttack;
    }
    public int GetDefense()
    {
        return maxDefense;
    }
    public int GetDokiGen()
    {
        return maxDokiGen;
    }
    public int GetDokiLevel()
    {
        return maxDokiLevel;
    }
    /// <summary>
    /// Adds the health, attack, defense, doki gen and doki level values but keeps the larger level.
    /// For example, levels 20 and 30 with attacks 5 and 7 give level 30 and attack 12. The result's
    /// spiritId and isEvent keep their defaults.
    /// </summary>
    public static SpiritStat operator +(SpiritStat x, SpiritStat y)
    {
        SpiritStat spiritStat = null;

        if (x != null && y != null)
        {
            spiritStat = new SpiritStat();
            spiritStat.maxLevel = Mathf.Max(x.maxLevel, y.maxLevel);
            spiritStat.maxHealth = x.maxHealth + y.maxHealth;
            spiritStat.maxAttack = x.maxAttack + y.maxAttack;
            spiritStat.maxDefense = x.maxDefense + y.maxDefense;
            spiritStat.maxDokiGen = x.maxDokiGen + y.maxDokiGen;
            spiritStat.maxDokiLevel = x.maxDokiLevel + y.maxDokiLevel;
        }
        else if (x != null)
        {
            // When one side is null, the other operand itself is returned rather than a new
            // object; when both are null, the result is null.
            spiritStat = x;
        }
        else if (y != null)
        {
            spiritStat = y;
        }

        return spiritStat;
    }
}
