/*
 * Holds the smith's tuning data: lock-time tables per rarity, curves for the three bonus kinds and
 * gem prices, read by Smith. Its UpdateSO, Commit and RestoreSet are empty, so nothing here is
 * loaded from or saved to the server. GetLockTime picks the table by rarity and indexes it by how
 * many times the item has been forged.
 */
using UnityEngine;
using System;

public class SmithStats : BaseSO
{
    #region BASE PARAMETERES
    /// <summary>
    /// Hours of lock for each rarity, indexed by forge count as used in GetLockTime.
    /// </summary>
    public float[] useLessLockTime;

    public float[] commonLockTime;

    public float[] rareLockTime;

    public float[] fantasticLockTime;

    public float[] legendaryLockTime;
    #endregion

    #region BONUS STATS
    /// <summary>
    /// Smith adds the xp curve value directly to 1, while it divides the time and forge-cost curve
    /// values by 100.
    /// </summary>
    public AnimationCurve bonusXpCurve;

    public AnimationCurve bonusForgeCostCurve;

    public AnimationCurve bonusTimeCurve;
    #endregion

    #region SPEND PARAMETERS
    public int unlockSlotCostN2 = 80;
    public int unlockSlotCostN3 = 160;

    /// <summary>
    /// Multiplied by the remaining hours, rounded up, in Smith.GetRetrieveCost.
    /// </summary>
    public int retrieveCostGemPerHour = 1;

    public int resetBonusCost = 10;

    public int buySmithPoint = 5;
    #endregion

    #region METHOD
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
    }

    protected override void RestoreSet(object so)
    {
    }
    #endregion

    #region UTILS
    public float GetLockTime(Rarity rarity, int step)
    {
        switch (rarity)
        {
            case Rarity.Useless:
                // A forge count at or past the end of the table gives a lock of 0 hours, and any
                // rarity not listed here does the same.
                return step < useLessLockTime.Length ? useLessLockTime[step] : 0;
            case Rarity.Common:
                return step < commonLockTime.Length ? commonLockTime[step] : 0;
            case Rarity.Rare:
                return step < rareLockTime.Length ? rareLockTime[step] : 0;
            case Rarity.Fantastic:
                return step < fantasticLockTime.Length ? fantasticLockTime[step] : 0;

            case Rarity.Legendary:
                return step < legendaryLockTime.Length ? legendaryLockTime[step] : 0;
        }

        return 0;
    }
    #endregion

}
