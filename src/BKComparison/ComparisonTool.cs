// Missing game type, written from its callers: applies a ComparativeKey to two numbers.
namespace BKComparison
{
    public static class ComparisonTool
    {
        /// value <key> trigger, e.g. GE: value >= trigger.
        public static bool CheckFloatComparativeKey(ComparativeKey key, float value, float trigger)
        {
            switch (key)
            {
                case ComparativeKey.EQ: return value == trigger;
                case ComparativeKey.NE: return value != trigger;
                case ComparativeKey.GT: return value > trigger;
                case ComparativeKey.GE: return value >= trigger;
                case ComparativeKey.LT: return value < trigger;
                case ComparativeKey.LE: return value <= trigger;
                default: return false;
            }
        }
    }
}
