/*
 * Tracks a player's rank, victory and defeat counts, and how often each hand symbol was played.
 * Setting Rank clamps negative values to 0 and raises rankChanged when the value differs from the
 * old one. GetStatJKP turns the symbol counts into whole-number percentages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class StatS : BaseC
{
    public event Action rankChanged;
    [BkProperty]
    public int Rank
    {
        get { return rank; }
        set
        {
            int oldRank = rank;
            this.rank = value;
            if (rank < 0)
                rank = 0;
            // The comparison uses the requested value, not the clamped one: with rank 0, setting
            // -5 stores 0 but still raises rankChanged.
            if (rankChanged != null
                && value != oldRank)
            {
                rankChanged();
            }
        }
    }

    [SerializeField]
    private int rank;
    public long Victory;
    public long Defeat;

    public long Rock;
    public long Paper;
    public long Scissor;

    #region JKP

    public long GetStatJKP(Symbol.SymbolType symbol)
    {
        // Returns -1 for a symbol outside the three handled cases.
        long result = -1;
        long sum = Rock + Paper + Scissor;

        if (sum > 0)
        {
            switch (symbol)
            {
                case Symbol.SymbolType.Rock:
                    // Integer division truncates: 1 rock out of 3 plays gives 33, so the three
                    // results can add up to less than 100.
                    result = Rock * 100 / sum;
                    break;
                case Symbol.SymbolType.Paper:
                    result = Paper * 100 / sum;
                    break;
                case Symbol.SymbolType.Scissors:
                    result = Scissor * 100 / sum;
                    break;
            }
        }
        else
            result = Mathf.RoundToInt(100f / 3);

        return result;
    }

    public void UpdateJKP(List<Symbol.SymbolType> symbols)
    {
        for (int i = 0; i < symbols.Count; ++i)
        {
            switch (symbols[i])
            {
                case Symbol.SymbolType.Rock:
                    ++Rock;
                    break;
                case Symbol.SymbolType.Paper:
                    ++Paper;
                    break;
                case Symbol.SymbolType.Scissors:
                    ++Scissor;
                    break;
            }
        }
    }

    #endregion

    public void AddVictory()
    {
        ++Victory;
    }

    public void AddDefeat()
    {
        ++Defeat;
    }

    public void UpdateRank(int rank)
    {
        Rank = rank;
    }
}
