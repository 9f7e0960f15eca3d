// Missing game type, written from its callers: a value a rule condition reads (player level, a PlayerPrefs int...).
namespace RuleTool
{
    [System.Serializable]
    public abstract class ConditionValue
    {
        protected abstract object Value { get; }

        protected abstract void RefreshValue();

        /// The current value, null when it cannot be read.
        public object GetValue()
        {
            RefreshValue();
            return Value;
        }
    }
}
