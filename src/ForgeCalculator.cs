/*
 * Computes a forge cost from a rarity and the number of forges already done, using per-rarity base
 * costs and percentage increases.
 */
using System;
using UnityEngine;

/// <summary>
/// Regroups forge calculation based on rarity and forge iterator
/// </summary>
public class ForgeCalculator : BaseSO {

    public const int MAX_FORGE_ITERATOR = 10;

    public int[] baseCosts;
    [Range(0.0f,100f)]
    public float[] increaseIteratorCosts;
    public int[] xpWonByRarity;

    public float Evaluate(Rarity rarity, int forgeIterator)
    {
        float cost = 0;

        // Both arrays must exist, have the same length and hold an entry for this rarity;
        // otherwise the error is logged and the cost is 0.
        if (this.baseCosts != null && this.increaseIteratorCosts != null && this.baseCosts.Length == this.increaseIteratorCosts.Length && this.baseCosts.Length > (int)rarity)
        {
            cost = baseCosts[(int)rarity];

            for (int i = 0; i < forgeIterator; i++)
            {
                // Compounds once per iteration: base 100 at 10 percent with forgeIterator 2 gives
                // 100 × 1.1 × 1.1 = 121, and zero or negative iterators keep the base cost.
                cost *= 1 + ((increaseIteratorCosts[(int)rarity]) / 100f);
            }
        }
        else
        {
            Debug.LogError("ForgeCalculator is not correctly assigned.");
        }
        return cost;
    }
    
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
    }

    protected override void RestoreSet(object so)
    {
    }
}
