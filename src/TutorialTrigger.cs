/*
 * A TutorialTrigger is a BaseC entry with finished and current flags, a list of Terms, and a
 * Tutorial prefab resolved from its path. CheckTerms passes only when every term passes. Each
 * Terms compares one player, inventory, tutorial or scene property against value1 or value2, using
 * ComparisonTool for the numeric cases. TutorialTriggers and TutorialAsker read these flags and
 * results to decide what to launch.
 */
using BKComparison;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Tutorial trgger to start a tutorial
/// </summary>
[Serializable()]
public class TutorialTrigger : BaseC
{
    private Boolean finished;

    /// <summary>
    /// Terms are combined with AND; an empty list lets the trigger pass.
    /// </summary>
    public List<Terms> terms = new List<Terms>();

    /// <summary>
    /// Set through TutorialTriggers.SetCurrent; a current trigger is not available for launch.
    /// </summary>
    public Boolean current;

    /// <summary>
    /// Lets an EQ SceneName term pass whenever the active scene is named "Main Menu", whatever
    /// value2 holds.
    /// </summary>
    public Boolean canRestartOnMap;

    /// <summary>
    /// Plain pass-through to the private field; SetFinished and Reset in TutorialTriggers are the
    /// shown writers.
    /// </summary>
    public Boolean Finished
    {
        get
        {
            return finished;
        }
        set
        {
            finished = value;
        }
    }

    public GameObject Tutorial
    {
        get
        {
            // Null when path is null or empty; TutorialAsker passes this value straight to
            // Instantiate.
            if (!String.IsNullOrEmpty(path))
                return GetPathObject<GameObject>();
            return null;
        }
    }

    /// <summary>
    /// Check the termes for this trigger
    /// </summary>
    /// <returns></returns>
    public Boolean CheckTerms()
    {
        // Stops at the first failing term, so later terms are not evaluated.
        foreach (Terms term in terms)
        {
            if (!term.CheckTerm(this))
                return false;
        }
        return true;
    }
}

/// <summary>
/// Terms for tutorial trigger
/// </summary>
[Serializable()]
public class Terms
{
    public enum Properties
    {
        Level,
        Rank,
        ItemInventory,
        FinishedTutorialId,
        SceneName,
        SpiritID
    }

    public enum PropertyType
    {
        Text,
        Numeric
    }

    public Properties property;
    public PropertyType propertyType;
    /// <summary>
    /// Applied through ComparisonTool for Level, Rank and ItemInventory; SceneName handles only EQ
    /// and NE.
    /// </summary>
    public ComparativeKey comparativeKey;
    /// <summary>
    /// Numeric threshold for comparisons, or the trigger id for FinishedTutorialId, where it is
    /// cast to int and truncated (3.9 becomes 3).
    /// </summary>
    public float value1;
    /// <summary>
    /// Read only by the SceneName case.
    /// </summary>
    public string value2;

    /// <summary>
    /// Check the term
    /// </summary>
    /// <param name="tuto"></param>
    /// <returns></returns>
    public Boolean CheckTerm(TutorialTrigger tuto)
    {
        switch (property)
        {
            // Player value on the left, value1 on the right of the comparison.
            case Properties.Level: return ComparisonTool.CheckFloatComparativeKey(comparativeKey, GameManager.instance.playerProfil.user.level.Level, value1);
            case Properties.Rank: return ComparisonTool.CheckFloatComparativeKey(comparativeKey, GameManager.instance.playerProfil.user.stats.Rank, value1);
            // Counts shields plus weapons: 3 shields and 2 weapons are compared as 5 against
            // value1.
            case Properties.ItemInventory: return ComparisonTool.CheckFloatComparativeKey(comparativeKey, GameManager.instance.userShields.list.Count + GameManager.instance.userWeapons.list.Count, value1);
            // Ignores comparativeKey: it passes only if the referenced trigger exists and is
            // finished, and a missing id gives false.
            case Properties.FinishedTutorialId:
                TutorialTrigger tt = GameManager.instance.tutorialTriggers.GetFromId((int)value1);
                if (tt == null) return false;
                return tt.Finished;
            case Properties.SceneName:
                switch(comparativeKey) {
                    case ComparativeKey.EQ :
                        // With canRestartOnMap the term passes in "Main Menu"; otherwise scene and
                        // value2 must match exactly, case included.
                        if (tuto.canRestartOnMap)
                            if (SceneManager.GetActiveScene().name == "Main Menu")
                                return true;
                        return CompareEq(SceneManager.GetActiveScene().name, value2);
                    case ComparativeKey.NE:
                        return CompareNe(SceneManager.GetActiveScene().name, value2);
                }
                // Other comparative keys for SceneName, and any property with no case here, end by
                // returning false.
                break;
        }
        return  false;
    }

    private bool CompareEq(string a, string b)
    {
        return a == b;
    }

    private bool CompareNe(string a, string b)
    {
        return a != b;
    }

}
