// Missing game type, written from its callers: item of BossEventRules, the rule of one boss event type (id = BossEvent.eventTypeId).
using System;

[Serializable]
public class BossEventRule : BaseC
{
    /// The rule the boss fight's BossEventRuleComponent is set up with.
    public BossEventRule GetBossEventRule()
    {
        return this;
    }
}
