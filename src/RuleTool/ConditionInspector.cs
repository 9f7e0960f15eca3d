// Missing game type, written from its callers: a condition as written in data (IADisplayRule lists), turned into a Condition.
using System;
using BKComparison;

namespace RuleTool
{
    [Serializable]
    public class ConditionInspector
    {
        // Name of a ConditionValue class of RuleTool (e.g. "PlayerLevelConditionValue") and the text given to its constructor.
        public string valueType = string.Empty;
        public string valueParameter = string.Empty;
        public ComparativeKey comparativeKey;
        public float target;

        public Condition CreateInstance()
        {
            Type type = Type.GetType(typeof(ConditionValue).Namespace + "." + valueType);
            ConditionValue value = null;
            if (type != null && typeof(ConditionValue).IsAssignableFrom(type) && !type.IsAbstract)
            {
                value = string.IsNullOrEmpty(valueParameter)
                    ? (ConditionValue)Activator.CreateInstance(type)
                    : (ConditionValue)Activator.CreateInstance(type, valueParameter);
            }
            return new Condition(value, comparativeKey, target);
        }
    }
}
