// Missing game type, written from its callers: a behaviour profile of the rule-based IA (IABase): its rules.
using System;
using System.Collections.Generic;

namespace IALogic
{
    [Serializable]
    public class IAProfile
    {
        public List<IARule> rules = new List<IARule>();
    }
}
