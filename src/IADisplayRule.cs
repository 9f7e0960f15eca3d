/*
 * Decides whether an IA entry is shown and whether it is closed, using two lists of
 * inspector-configured conditions that must all pass.
 */
using System.Collections.Generic;
using RuleTool;

[System.Serializable]
public class IADisplayRule : BaseC
{
    public enum IAType { Bot = 0, Tutorial = 1, DarkSpirit = 2, Boss = 3 }

    public IAType iaType;
    public int iaProfilId = 1;

    public int importanceLvl;
    public bool closed;

    public List<ConditionInspector> displayRuleList = new List<ConditionInspector>();
    public List<ConditionInspector> closureRuleList = new List<ConditionInspector>();

    public IADisplayRule() { }

    public bool CheckDisplay()
    {
        return CheckConditionList(displayRuleList); ;
    }

    public void TryClose()
    {
        // An empty closure list is skipped because CheckConditionList returns true for no
        // conditions, which would otherwise close the rule at once.
        if (closureRuleList.Count > 0)
        {
            // This overwrites closed on each call, so closed can go back to false if a closure
            // condition later fails.
            closed = CheckConditionList(closureRuleList);
        }
    }

    private bool CheckConditionList(List<ConditionInspector> conditionList)
    {
        for (int i = 0; i < conditionList.Count; i++)
        {
            // Each inspector builds a new Condition on every check, and evaluation stops at the
            // first one that fails.
            Condition condition = conditionList[i].CreateInstance();
            if (!condition.CheckCondition())
            {
                return false;
            }
        }
        return true;
    }
}
