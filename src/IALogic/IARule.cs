// Missing game type, written from its callers: a rule of an IA profile: when all its premises hold, IABase calls
// the method named by Conclusion with ConclusionAttributes (rules without premises run at start).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IALogic
{
    [Serializable]
    public class IARule
    {
        public List<IAPremise> Premises = new List<IAPremise>();
        public string Conclusion;
        public string ConclusionAttributes;
    }

    /// "linguisticVariable comparison value", e.g. Health < 30.
    [Serializable]
    public class IAPremise
    {
        public LinguisticVariable linguisticVariable;
        // One of <, <=, >, >=, ==, !=.
        public string comparison = "==";
        public string value;

        /// Compares the current value of the variable (as numbers when both are numbers).
        public bool Check(string currentValue)
        {
            float current, expected;
            if (!float.TryParse(currentValue, NumberStyles.Float, CultureInfo.InvariantCulture, out current)
                || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out expected))
                return comparison == "!=" ? currentValue != value : currentValue == value;

            switch (comparison)
            {
                case "<": return current < expected;
                case "<=": return current <= expected;
                case ">": return current > expected;
                case ">=": return current >= expected;
                case "!=": return current != expected;
                default: return current == expected;
            }
        }
    }
}
