/*
 * Holds an ordered list of spirit unlock steps and tests the player's progress against one step.
 * Each step's requirements are read from the linked profile, PvE map, stats file and equipment
 * files. CheckCurrentStep gives a single pass or fail, GetConditionsDisplay gives one text line
 * with an achieved flag per requirement, and GetCurrentSpiritCost returns the step's rune cost.
 * The int overloads clamp a step index past the end to the last step, so every later step reuses
 * the final condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpiritUnlockSteps : MultiItemSO
{
	/// <summary>
	/// Supplies the victory count and the rock, paper and scissors play counts read by the checks.
	/// </summary>
	public Stats statsFile;
	public WorldsTree pveMap;
	public PlayerProfil playerProfil;
	/// <summary>
	/// Indexed by the condition's equipmentType cast to int, so the array order must follow that
	/// enum's order.
	/// </summary>
	public UserEquipments[] equipementsFiles;

	public List<SpiritUnlockConditions> list = new List<SpiritUnlockConditions>();
    #region Serializable/Deserializable
    /// <summary>
    /// Ignores the item; Add and Remove leave the list unchanged.
    /// </summary>
    public override void Add(BaseC item)
    {
        return;
    }

    public override void Remove(BaseC item)
    {
        return;
    }
    public SpiritUnlockConditions GetFromId(int conditionId)
    {
        return list.Find(c => c.id == conditionId);
    }
    #endregion

    #region UnlockCondtion
    /// <summary>
    /// Clamps only the upper end: with 3 steps, step 5 reads index 2. A negative step or an empty
    /// list makes the indexer throw.
    /// </summary>
    public bool CheckCurrentStep(int currentStep)
    {
        if(currentStep >= list.Count)
        {
            currentStep = list.Count - 1;
        }

        SpiritUnlockConditions CurrentCondition = list[currentStep];

        return CheckCurrentStep(CurrentCondition);
    }

    public bool CheckCurrentStep (SpiritUnlockConditions CurrentCondition)
    {
        bool result = false;

        // The rune cost is always checked, and every other field uses -1 to mean no requirement.
        // Because &= does not short-circuit, every active check still runs after a failure.
        // Example: cost 50 with 60 runes and minLevel 10 at level 8 gives true & false = false.
        result = (playerProfil.SpiritRune >= CurrentCondition.cost);

        if (CurrentCondition.minLevel != -1) 
        {
            result &= playerProfil.user.level.Level >= CurrentCondition.minLevel;
        }
        if (CurrentCondition.minCountStars != -1)
        {
            result &= pveMap.GetAcquiredStars() >= CurrentCondition.minCountStars;
        }
        if (CurrentCondition.minWinCount != -1)
        {
            result &= statsFile.stats.Victory >= CurrentCondition.minWinCount;
        }
        if (CurrentCondition.minCountPaper != -1)
        {
            result &= statsFile.stats.Paper >= CurrentCondition.minCountPaper;
        }
        if (CurrentCondition.minCountRock != -1)
        {
            result &= statsFile.stats.Rock >= CurrentCondition.minCountRock;
        }
        if (CurrentCondition.minCountScissors != -1)
        {
            result &= statsFile.stats.Scissor >= CurrentCondition.minCountScissors;
        }
        if (CurrentCondition.equipmentId != -1)
        {
            // True if the player's file for that equipment type holds an entry with the required
            // equipmentId.
            result &= equipementsFiles[(int)CurrentCondition.equipmentType].list.Exists(match => match.equipmentId == CurrentCondition.equipmentId);
        }

        return result;
    }

	public ConditionsDisplayInfo[] GetConditionsDisplay (int currentStep)
    {
        if(currentStep >= list.Count)
        {
            currentStep = list.Count - 1;
        }

        return GetConditionsDisplay(list[currentStep]);
    }

    public ConditionsDisplayInfo[] GetConditionsDisplay (SpiritUnlockConditions CurrentCondition)
    {
        // Entries come out in a fixed order: level, stars, victories, paper, rock, scissors,
        // equipment. The rune cost gets no entry.
        List<ConditionsDisplayInfo> condition = new List<ConditionsDisplayInfo>();
        // One struct is reused. Since it is a value type, each Add stores a copy, and both fields
        // are set before every Add so no earlier value carries over.
        ConditionsDisplayInfo conditionDisplay;

        if (CurrentCondition.minLevel != -1)
        {
            conditionDisplay.conditionString = "Required Level : " + CurrentCondition.minLevel;
            conditionDisplay.isAchieved = playerProfil.user.level.Level >= CurrentCondition.minLevel;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.minCountStars != -1)
        {
            conditionDisplay.conditionString = "Required Stars : " + CurrentCondition.minCountStars;
            conditionDisplay.isAchieved = pveMap.GetAcquiredStars() >= CurrentCondition.minCountStars;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.minWinCount != -1)
        {
            conditionDisplay.conditionString = "Required Victories : " + CurrentCondition.minWinCount;
            conditionDisplay.isAchieved = statsFile.stats.Victory >= CurrentCondition.minWinCount;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.minCountPaper != -1)
        {
            conditionDisplay.conditionString = "Required Papers played : " + CurrentCondition.minCountPaper;
            conditionDisplay.isAchieved = statsFile.stats.Paper >= CurrentCondition.minCountPaper;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.minCountRock != -1)
        {
            conditionDisplay.conditionString = "Required Rock played : " + CurrentCondition.minCountRock;
            conditionDisplay.isAchieved = statsFile.stats.Rock >= CurrentCondition.minCountRock;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.minCountScissors != -1)
        {
            conditionDisplay.conditionString = "Required Scissors played : " + CurrentCondition.minCountScissors;
            conditionDisplay.isAchieved = statsFile.stats.Scissor >= CurrentCondition.minCountScissors;
            condition.Add(conditionDisplay);
        }
        if (CurrentCondition.equipmentId != -1)
        {
            bool hasEquipment = equipementsFiles[(int)CurrentCondition.equipmentType].list.Exists(match => match.equipmentId == CurrentCondition.equipmentId);
            UserEquipment userEquip = null;
            if (hasEquipment)
            {
                userEquip = equipementsFiles[(int)CurrentCondition.equipmentType].list.Find(match => match.equipmentId == CurrentCondition.equipmentId);
            }

            // The text uses the condition's Name. isAchieved ends up equal to hasEquipment, since
            // Find runs only when Exists was true.
            conditionDisplay.conditionString = "Required Equipment Purchased : " + CurrentCondition.Name;
            conditionDisplay.isAchieved = userEquip != null;
            condition.Add(conditionDisplay);
        }

        
        return condition.ToArray();
    }

    /// <summary>
    /// Uses the same clamping as CheckCurrentStep, so the last step's cost is returned for any step
    /// beyond the list.
    /// </summary>
    public int GetCurrentSpiritCost (int currentStep)
    {
        if (currentStep >= list.Count)
        {
            currentStep = list.Count - 1;
        }

        return list[currentStep].cost;
    }

    #region Structure
    [Serializable]
    public struct ConditionsDisplayInfo
    {
        public string conditionString;
        public bool isAchieved;
    }
    #endregion
    #endregion
}
