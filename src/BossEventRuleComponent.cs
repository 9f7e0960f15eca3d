// Missing game type, written from its callers: carries the rule of the boss event being fought on the bot's object.
using UnityEngine;

public class BossEventRuleComponent : MonoBehaviour
{
    public BossEventRule rule;

    public void Setup(BossEventRule rule)
    {
        this.rule = rule;
    }
}
