/*
 * Supplies an integer condition value: RefreshValue copies the serialized intValue into the boxed
 * value field, and Value returns that cached object.
 */
namespace RuleTool
{
    [System.Serializable]
    public class IntConditionValue : ConditionValue
    {
        public int intValue;

        protected object value;

        public IntConditionValue()
        {
            intValue = 0;
        }

        public IntConditionValue(string value)
        {
            // int.Parse throws on non-numeric text; for example, "12" gives 12.
            intValue = int.Parse(value);
        }

        protected override object Value
        {
            get
            {
                // This returns null until RefreshValue has run, since the field starts unset.
                return value;
            }
        }

        protected override void RefreshValue()
        {
            value = intValue;
        }
    }
}
