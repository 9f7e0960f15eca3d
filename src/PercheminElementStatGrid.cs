using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
[System.Serializable]
public class PercheminElementStatGrid : BaseC
{
    public PercheminSkin.Part part;
    public int effectsNumber;
    public List<float> successCategories;//Per gameScore range
    public IntDoubleArray castModifierCategories;//Per gameScore cat, percent lvl cat
    public List<float> levelCategories;//Per level range
    public IntDoubleArray bonusModifierCategories;//Per level cat, percent lvl cat
    public StatModifier.ModifierType bonusStatType;

    public PercheminElementStatGrid() : base() { }

    /// <summary>
    /// Copy members of other stats { success, percent, level, boost) into current calling object, id becomes other id + 1
    /// </summary>
    /// <param name="other">other calling object</param>
    public void InitStatGrid(PercheminElementStatGrid other)
    {
        id = other.id + 1;
        Name = other.Name;
        part = other.part;
        effectsNumber = other.effectsNumber;
        // The lists are shared by reference, not copied, so editing one grid's categories also
        // changes the other.
        successCategories = other.successCategories;
        castModifierCategories = other.castModifierCategories;
        levelCategories = other.levelCategories;
        bonusModifierCategories = other.bonusModifierCategories;
        bonusStatType = other.bonusStatType;
    }

    /// <summary>
    /// Generate statistiques for grid personalised
    /// </summary>
    public void InitStatGrid()
    {
        part = PercheminSkin.Part.PercheminSheet;
        effectsNumber = 5;

        successCategories = new List<float>();
        successCategories.Add(25);
        successCategories.Add(50);
        successCategories.Add(75);
        successCategories.Add(100);

        castModifierCategories = new IntDoubleArray(-1);
        // One row per success category, each holding rising thresholds; with 5 effects every row
        // is 20, 40, 60, 80, 100.
        for (int i = 0; i < successCategories.Count; ++i)
        {
            List<int> modifiers = new List<int>();
            for (int j = 0; j < effectsNumber; ++j)
                modifiers.Add(Mathf.RoundToInt(100f / effectsNumber * (j + 1)));
            castModifierCategories.AddRange(modifiers.ToArray());
        }

        levelCategories = new List<float>();
        levelCategories.Add(10);
        levelCategories.Add(20);
        levelCategories.Add(30);
        levelCategories.Add(40);
        levelCategories.Add(50);

        bonusModifierCategories = new IntDoubleArray(-1);
        // Uses <= to build one more row than there are level categories: row 0 is a base bonus
        // added to every result. Row i holds i+1 to i+5, so row 0 is 1..5 and row 5 is 6..10.
        for (int i = 0; i <= levelCategories.Count; ++i)
        {
            List<int> modifiers = new List<int>();
            for (int j = 0; j < effectsNumber; ++j)
                modifiers.Add(j + 1 + i);
            bonusModifierCategories.AddRange(modifiers.ToArray());
        }

        bonusStatType = StatModifier.ModifierType.Attack;
    }

    /// <summary>
    /// Compare gameScore and level in parametters with stats, return generated score
    /// </summary>
    /// <param name="gameScore">score RPC</param>
    /// <param name="elementLevel">level to compare</param>
    /// <param name="skipped">true if you skip card</param>
    /// <returns></returns>
    public int GetGeneratedStat(float gameScore, int elementLevel, bool skipped)
    {
        //Get Success category
        int success = successCategories.FindIndex(s => gameScore <= s);

        //Get percent level category
        float rnd = Random.Range(0, 99);
        // The int overload of Random.Range gives 0 to 98, so 99 - rnd lies in 1..99. Skipping
        // forces 99, which only the last threshold of 100 passes, giving the last column.
        if (skipped)
            rnd = 99;
        else
            rnd = 99 - rnd;
        // A gameScore above the last success category makes success -1 here.
        int percentLevel = castModifierCategories.FindIndexAt(success, c => rnd < c);

        //Get Level category
        int level = levelCategories.FindIndex(l => elementLevel < l);
        // Levels 40 and above all land on the last category. Example: level 15 and rnd 30 give 69,
        // column 3 and level 1, so the result is row 0 (4) plus row 2 (6) = 10.
        if (level < 0)
            level = levelCategories.Count - 1;

        //Get Modifier
        return bonusModifierCategories.GetValueAt(0, percentLevel) + bonusModifierCategories.GetValueAt(level + 1, percentLevel);
    }
}
