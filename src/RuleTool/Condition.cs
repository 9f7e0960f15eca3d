// Missing game type, written from its callers: "value <comparison> target", checked when a rule is evaluated.
using BKComparison;

namespace RuleTool
{
    public class Condition
    {
        private readonly ConditionValue _value;
        private readonly ComparativeKey _comparativeKey;
        private readonly float _target;

        public Condition(ConditionValue value, ComparativeKey comparativeKey, float target)
        {
            _value = value;
            _comparativeKey = comparativeKey;
            _target = target;
        }

        /// False when the value cannot be read.
        public bool CheckCondition()
        {
            object value = _value != null ? _value.GetValue() : null;
            if (value == null)
                return false;
            return ComparisonTool.CheckFloatComparativeKey(_comparativeKey, System.Convert.ToSingle(value), _target);
        }
    }
}
