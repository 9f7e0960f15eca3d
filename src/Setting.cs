// Missing game type, written from its callers: one named value of a GameSetting (int, float or bool).
using System;

[Serializable]
public class Setting
{
    public enum ValueType
    {
        Int,
        Float,
        Bool
    }

    public string name = string.Empty;
    public ValueType valueType;
    public int intValue;
    public float floatValue;
    public bool boolValue;

    /// The value, boxed as its own type (callers unbox it with (int), (float) or (bool)).
    public object GetValue()
    {
        switch (valueType)
        {
            case ValueType.Float:
                return floatValue;
            case ValueType.Bool:
                return boolValue;
            default:
                return intValue;
        }
    }
}
