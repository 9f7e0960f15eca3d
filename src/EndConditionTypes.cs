/// <summary>
/// Maps a type name to a new end-condition instance built from the given parameters and player;
/// only "JinraiEndCondition" is recognised, and any other name returns null.
/// </summary>
public class EndConditionTypes
{
    public static StatModifierEndCondition GetEndConditionTypeInstance(string type, string[] parametters, Player player)
    {
        StatModifierEndCondition endCondition = null;
        switch (type)
        {
            case "JinraiEndCondition":
                endCondition = new JinraiEndCondition(parametters, player);
                break;
        }
        return endCondition;
    }
}
