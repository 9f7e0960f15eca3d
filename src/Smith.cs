/*
 * Tracks a player's smith (its level, bonus points and three forge slots) and keeps it in step
 * with the server. UpdateSO fetches the server copy, and UpdateSmith copies it into the fields.
 * Commit posts the snapshot built by ConvertForServer. AddBonusPoints, Forge, RetrieveEquipment,
 * UnlockSlot and the reset and buy callbacks change fields first and then call Commit.
 * BKTimerManager timers are keyed by slot name, so Forge, IsSlotReady, RetrieveEquipment,
 * GetRetrieveCost and CreateTimers all reach the same timer through that name.
 */
using System;
using UnityEngine;

public class Smith : BaseSO
{
    /// <summary>
    /// Ceiling on level points plus bought points. Split three ways, it also gives
    /// MaxPerBonusPoints.
    /// </summary>
    public const int MAX_BONUS_POINTS = 30;
    /// <summary>
    /// Points granted by level alone once the smith reaches LvlMax. The gap up to MAX_BONUS_POINTS
    /// is what BuyBonusPointsCallback lets the player buy.
    /// </summary>
    public const int MAX_LEVEL_BONUS_POINTS = 20;

    public SmithStats smithStats;

    [Header("Smith")]
    public LevelStepMgr smithLevel;
    /// <summary>
    /// Capped at 10 by the check in BuyBonusPointsCallback, so level points plus bought points
    /// never exceed MAX_BONUS_POINTS.
    /// </summary>
    public int buyedBonusPoints;
    /// <summary>
    /// Each spend counter is kept between 0 and MaxPerBonusPoints by AddBonusPoints, and
    /// AvailableForgePoints subtracts their sum.
    /// </summary>
    public int bonusXpSpendPoints;
    public int bonusForgeSpendPoints;
    public int bonusTimeSpendPoints;

    [Header("Forge slots")]
    public ForgeSlot forgeSlot1;
    public ForgeSlot forgeSlot2;
    public ForgeSlot forgeSlot3;

    public int AvailableForgePoints
    {
        get
        {
            int totalSpendPoints = this.bonusXpSpendPoints + this.bonusForgeSpendPoints + this.bonusTimeSpendPoints;
            // Level points grow linearly from 0 at level 1 to MAX_LEVEL_BONUS_POINTS at LvlMax,
            // rounded down. For example, with LvlMax 11 and Level 6 this gives floor(5/10*20) =
            // 10; with 2 bought points that makes 12, and with 7 spent, 5 remain.
            int currentSmithBonusPoints = Mathf.FloorToInt(((float)(smithLevel.Level - 1) / (float)(smithLevel.LvlMax - 1)) * MAX_LEVEL_BONUS_POINTS) + buyedBonusPoints;
            int availableForgePoints = currentSmithBonusPoints - totalSpendPoints;
            return availableForgePoints;
        }
    }

    public Rarity MaxRarityForgeable
    {
        get
        {
            // -1 to send back value as 0 indexed
            return (Rarity)(Mathf.CeilToInt(((float)smithLevel.Level / (float)smithLevel.LvlMax) * 5) - 1);
        }
    }

    public int MaxPerBonusPoints
    {
        get
        {
            // The integer division already yields 10, so FloorToInt does not change the value.
            return Mathf.FloorToInt(MAX_BONUS_POINTS / 3);
        }
    }

    public float ForgeCostReduction
    {
        // The curve is read in percent and turned into a fraction, so a curve value of 15 gives
        // 0.15.
        get { return smithStats.bonusForgeCostCurve.Evaluate(bonusForgeSpendPoints) / 100f; }
    }

    public int GetLevelRequiredForRarity(Rarity rarity)
    {
        // Inverse of MaxRarityForgeable. For example, with LvlMax 50, rarity index 1 needs
        // floor(2/5*50) = 20, and at level 20 MaxRarityForgeable returns index 1.
        return Mathf.FloorToInt(((int)rarity + 1) / 5f * smithLevel.LvlMax);
    }

    public void AddBonusPoints(int xpBonusPoints, int costBonusPoints, int timeBonusPoints)
    {
        // The request must fit in the available points. Each category given a positive amount must
        // still be below its cap, and negative amounts pass these checks.
        if (AvailableForgePoints >= xpBonusPoints + costBonusPoints + timeBonusPoints
        && (xpBonusPoints <= 0 || bonusXpSpendPoints < MaxPerBonusPoints)
        && (costBonusPoints <= 0 || bonusForgeSpendPoints < MaxPerBonusPoints)
        && (timeBonusPoints <= 0 || bonusTimeSpendPoints < MaxPerBonusPoints))
        {
            // Clamping drops any excess past the cap. For example, xp at 9 plus 3 ends at 10, even
            // though all 3 were checked against the available points.
            this.bonusXpSpendPoints = Mathf.Clamp(this.bonusXpSpendPoints + xpBonusPoints, 0, MaxPerBonusPoints);
            this.bonusForgeSpendPoints = Mathf.Clamp(this.bonusForgeSpendPoints + costBonusPoints, 0, MaxPerBonusPoints);
            this.bonusTimeSpendPoints = Mathf.Clamp(this.bonusTimeSpendPoints + timeBonusPoints, 0, MaxPerBonusPoints);

            Commit(null, null, null);
        }
    }

    public void ResetPoints()
    {
        // Fetches the server state first; ResetPointCallback is passed alongside UpdateSOCallback
        // and clears the points only when the request succeeds.
        UpdateSO(null, ResetPointCallback, null);
    }

    private void ResetPointCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            // Bought points are kept, so the cleared points all become available again.
            bonusXpSpendPoints = bonusForgeSpendPoints = bonusTimeSpendPoints = 0;

            Commit(null, null, null);
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }

    public void BuyBonusPoints()
    {
        UpdateSO(null, BuyBonusPointsCallback, null);
    }
    private void BuyBonusPointsCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            // Adds at most one point per call, and only while 20 plus the bought points is below
            // 30.
            if (MAX_LEVEL_BONUS_POINTS + buyedBonusPoints < MAX_BONUS_POINTS)
            {
                this.buyedBonusPoints++;
                Commit(null, null, null);
            }
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }

    public bool IsSlotReady(int slotNb)
    {
        // Slot numbers outside 1 to 3 give null here, and the method then returns false.
        ForgeSlot slot = GetSlot(slotNb);

        if (slot != null && slot.slotState == ForgeSlot.State.Busy)
        {
            var timer = BKTimerManager.GetTimer(slot.name);

            // A busy slot whose timer is missing counts as ready as well as one whose timer has
            // ended.
            return timer == null || timer.IsEnded;
        }

        return false;
    }

    public bool Forge(UserEquipment userEquipment)
    {
        ForgeSlot availableSlot = null;

        // Uses the first of slots 1 to 3 whose state is Helmet, and clears the variable for any
        // other state so that a full loop ends with null.
        for (int i = 1; i < 4; i++)
        {
            availableSlot = GetSlot(i);

            if (availableSlot != null && availableSlot.slotState != ForgeSlot.State.Helmet)
            {
                availableSlot = null;

                continue;
            }
            else
            {
                break;
            }
        }

        if (availableSlot == null)
        {
            Debug.LogWarning("No forge slot available.");
            return false;
        }

        // The end date is computed before the slot changes, from the equipment's rarity and
        // forgedCount.
        DateTime slotEndDate = GetEquipmentEndDate(userEquipment);

        availableSlot.Forge(userEquipment, slotEndDate);

        // The timer takes the slot name so that IsSlotReady, RetrieveEquipment and GetRetrieveCost
        // can find it later.
        BKTimerManager.CreateTimer(availableSlot.name, availableSlot.endForging);

        MainMenuNotificationManager.SubscribeForgeSlot(availableSlot.slotNumber);

        // The xp curve value is used directly as a fraction, not divided by 100. For example,
        // forge xp 100 with a curve value of 0.2 gives 120.
        float xpToGain = userEquipment.GetForgeXp() * (1 + smithStats.bonusXpCurve.Evaluate(this.bonusXpSpendPoints));

        smithLevel.AddXp(xpToGain);

        // The equipment rides along as user state so that CommitForgeCallback can commit it once
        // the smith commit succeeds. Forge returns true without waiting for that result.
        Commit(null, CommitForgeCallback, userEquipment);

        return true;
    }

    private void CommitForgeCallback(object obj, Exception error, object userSate)
    {
        if (error == null)
        {
            UserEquipment userEquip = (UserEquipment)userSate;

            if (userEquip != null)
            {
                // Only weapons and shields are committed; any other type is left as it is.
                switch (userEquip.type)
                {
                    case EquipmentType.Weapon:
                        GameManager.instance.userWeapons.CommitOne(userEquip);
                        break;
                    case EquipmentType.Shield:
                        GameManager.instance.userShields.CommitOne(userEquip);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("commit forge equipment is null");
            }
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"));
        }
    }

    public TimeSpan GetLockTime(UserEquipment userEquipment)
    {
        // Uses the same formula as Forge, so it previews the lock a forge would apply right now.
        return GetEquipmentEndDate(userEquipment) - BKTimerManager.GetDate();
    }

    private DateTime GetEquipmentEndDate(UserEquipment userEquipment)
    {
        // The time curve is in percent. For example, a base of 4 hours and a curve value of -25
        // give 4 * 0.75 = 3 hours; a base of 0 makes the end date equal to now.
        float hourAmount = smithStats.GetLockTime(userEquipment.rarity, userEquipment.forgedCount) * (1 + smithStats.bonusTimeCurve.Evaluate(this.bonusTimeSpendPoints) / 100);

        return BKTimerManager.GetDate().AddHours(hourAmount);
    }

    /// <summary>
    /// Retrieve the equipment.
    /// </summary>
    /// <param name="forceRetrieve">When player uses a retrieve gem, we want to force the retrieve no matter what.</param>
    public bool RetrieveEquipment(int forgeSlot, bool forceRetrieve = false)
    {
        bool canRetrive = false;

        ForgeSlot currentSlot = GetSlot(forgeSlot);

        // Only busy slots can be retrieved. The slot decides by comparing its end with the current
        // date, or, when forced, with RetrieveSooner.
        if (currentSlot.slotState == ForgeSlot.State.Busy)
        {
            DateTime dateEnd = BKTimerManager.GetDate();

            if (forceRetrieve)
            {
                canRetrive = currentSlot.RetrieveSooner(dateEnd);
            }
            else
            {
                canRetrive = currentSlot.Retrieve(dateEnd);
            }

            if (canRetrive)
            {
                // The timer is removed only on success, so a refused retrieve keeps its countdown.
                BKTimerManager.DeleteTimer(currentSlot.name);

                Commit(null, null, null);
            }
        }

        return canRetrive;
    }

    public void UnlockSlot(int forgeSlot)
    {
        ForgeSlot slot = GetSlot(forgeSlot);

        slot.UnlockSlot();

        Commit(null, null, null);
    }

    public int GetRetrieveCost(int slot)
    {
        ForgeSlot forgeSlot = GetSlot(slot);

        if (forgeSlot.slotState == ForgeSlot.State.Busy)
        {
            // Expects the timer that Forge or CreateTimers made for this slot name.
            TimeSpan lockTime = BKTimerManager.GetTimer(forgeSlot.name).TimeLeft;

            // Partial hours round up, so 2 hours 10 minutes costs 3 hours of gems.
            int hourLeft = Mathf.CeilToInt((float)lockTime.TotalHours);

            return hourLeft * smithStats.retrieveCostGemPerHour;
        }
        else if (forgeSlot.slotState == ForgeSlot.State.Helmet)
        {
            return 0;
        }
        else
        {
            Debug.LogError("Can't retrieve cost. Slot is locked.");
            return -1;
        }
    }

    public int GetUnlockPrice(int slot)
    {
        // Only slots 2 and 3 have a price; slot 1 and any other number return -1.
        if (slot == 2)
        {
            return smithStats.unlockSlotCostN2;
        }
        else if (slot == 3)
        {
            return smithStats.unlockSlotCostN3;
        }
        else
        {
            Debug.LogError("Slot No." + slot + " can't be unlock.");
            return -1;
        }
    }

    private ForgeSlot GetSlot(int forgeSlot)
    {
        if (forgeSlot == 1) { return forgeSlot1; }
        else if (forgeSlot == 2) { return forgeSlot2; }
        else if (forgeSlot == 3) { return forgeSlot3; }
        else
        {
            Debug.LogWarning("Slot forge not found.");
            return null;
        }

    }

    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true)
    {
        // The param argument is ignored. The caller's callback is passed in the same array as
        // UpdateSOCallback, which fills the fields.
        RestIO.instance.Request<SmithS>("UserSmith", "GetSmith", GameManager.instance.playerProfil.user.userId, new Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }
    private void UpdateSOCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            // A null or wrongly typed response only logs a warning and leaves local state
            // unchanged.
            if (obj != null && obj is SmithS)
            {
                SmithS smith = (SmithS)obj;

                if (smith != null)
                {
                    UpdateSmith(smith);
                }
            }
            else { Debug.LogWarning("No smith founded"); }
        }
        else
        {
            Debug.LogError("GetSmith error : " + error.Message + "\n" + error.StackTrace);
        }
    }

    private void UpdateSmith(SmithS smith)
    {
        // Overwrites every local value with the server copy, including the slot references, but
        // creates no timers; CreateTimers does that separately.
        smithLevel.SetXP(smith.xp);

        buyedBonusPoints = smith.buyedBonusPoints;

        bonusForgeSpendPoints = smith.bonusForgeSpendPoints;
        bonusTimeSpendPoints = smith.bonusTimeSpendPoints;
        bonusXpSpendPoints = smith.bonusXpSpendPoints;

        //equips.
        forgeSlot1 = smith.forgeSlot1;
        forgeSlot2 = smith.forgeSlot2;
        forgeSlot3 = smith.forgeSlot3;
    }

    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true)
    {
        // Posts the whole snapshot, so any change made locally since the last UpdateSO overwrites
        // the server copy.
        RestIO.instance.Request<SmithS>("UserSmith", "UpdateSmith", ConvertForServer(), new Action<object, Exception, object>[] { CommitCallback, callback }, userState, displayLoader, false, RestIO.RESTMethod.POST);
    }
    private void CommitCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            Debug.Log("Smith commited");
        }
        else
        {
            Debug.Log("Smith commit Error : " + error.Message + "\n" + error.StackTrace);
        }
    }

    public SmithS ConvertForServer()
    {
        SmithS smithToCommit = new SmithS();

        // The cast truncates fractional xp, so 12.7 is sent as 12.
        smithToCommit.xp = (int)smithLevel.Xp;

        smithToCommit.buyedBonusPoints = buyedBonusPoints;

        smithToCommit.bonusForgeSpendPoints = bonusForgeSpendPoints;
        smithToCommit.bonusTimeSpendPoints = bonusTimeSpendPoints;
        smithToCommit.bonusXpSpendPoints = bonusXpSpendPoints;

        // The end dates are sent both as text and inside the slot objects.
        smithToCommit.endForgingString1 = forgeSlot1.endForging.ToString();
        smithToCommit.endForgingString2 = forgeSlot2.endForging.ToString();
        smithToCommit.endForgingString3 = forgeSlot3.endForging.ToString();

        smithToCommit.forgeSlot1 = forgeSlot1;
        smithToCommit.forgeSlot2 = forgeSlot2;
        smithToCommit.forgeSlot3 = forgeSlot3;

        smithToCommit.userId = GameManager.instance.playerProfil.user.userId;

        return smithToCommit;
    }

    #region Restore

    protected override void RestoreSet(object so)
    {

    }

    #endregion

    private void UpdateAndCommit()
    {
        // Commits only after the fetch succeeds, so the posted snapshot is built from the freshly
        // loaded values.
        UpdateSO(null, OnUpdateThenCommit, null);
    }
    private void OnUpdateThenCommit(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            Commit(null, null, null);
        }
    }

    /// <summary>
    /// Changes local state only and sends nothing; a Commit is needed to store the reset.
    /// </summary>
    internal void ResetSmith()
    {
        smithLevel.SetXP(0f);

        buyedBonusPoints = 0;

        bonusXpSpendPoints = 0;
        bonusForgeSpendPoints = 0;
        bonusTimeSpendPoints = 0;

        forgeSlot1.Reset(1);
        forgeSlot2.Reset(2);
        forgeSlot3.Reset(3);
    }

    internal void CreateTimers()
    {
        // Creates a timer for every slot, whatever its state, using each slot's own end date.
        for (int forgeSlotId = 1; forgeSlotId <= 3; forgeSlotId++)
        {
            var forgeSlot = GetSlot(forgeSlotId);
            BKTimerManager.CreateTimer(forgeSlot.name, forgeSlot.endForging);
        }
    }

    internal int GetBusySlotCount()
    {
        int slotCount = 0;

        if (forgeSlot1.slotState == ForgeSlot.State.Busy)
            slotCount++;

        if (forgeSlot2.slotState == ForgeSlot.State.Busy)
            slotCount++;

        if (forgeSlot3.slotState == ForgeSlot.State.Busy)
            slotCount++;

        return slotCount;
    }
}
