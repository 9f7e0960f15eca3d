// Missing game type, written from its callers: a value of a bot profile (BTProfil), either fixed or a range.
// GetValue() gives the int, or for a range int[] { min, max } (IABaseProfil reads a level/rank range as offsets
// from the player's own value).
using System;

[Serializable]
public class ValueType
{
    public int value;
    public bool isRange;
    public int min;
    public int max;

    public ValueType()
    {
    }

    public ValueType(ValueType other)
    {
        // A null source leaves the defaults: a fixed value of 0.
        if (other == null)
            return;
        value = other.value;
        isRange = other.isRange;
        min = other.min;
        max = other.max;
    }

    public object GetValue()
    {
        // Returned boxed, as an int or an int[2]: a range of 2 to 5 gives { 2, 5 }.
        return isRange ? new int[] { min, max } : value;
    }
}
