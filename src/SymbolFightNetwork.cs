// Missing game type, written from its callers: the serializable copy of a SymbolFight sent to the opponent (or given to the bot),
// with the reaction bar's filling value and category.
using System;

[Serializable]
public class SymbolFightNetwork
{
    // Same values as SymbolFight.FightType / SymbolFight.ActionType (cast between them).
    public enum FightType
    {
        Benefit,
        Disadvantage,
        Draw
    }

    public enum ActionType
    {
        Attack,
        Defend,
        Inaction
    }

    public int fightIndex;
    public FightType fightType;
    public bool fightSuccess;
    /// <summary>
    /// Inaction unless a reaction is set.
    /// </summary>
    public ActionType reactType = ActionType.Inaction;
    public Symbol.SymbolType firstPlayerSymbol;
    public Symbol.SymbolType secondPlayerSymbol;
    public UserJinRai jinrai;
    public bool jinRaiSuccess;
    /// <summary>
    /// On success this is the bar category's value; on failure the bot sends the reactNokFactor
    /// setting.
    /// </summary>
    public float damageFactor;

    /// <summary>
    /// Bar filling from 0 to 1. The bot sends 0 on a failed reaction.
    /// </summary>
    public float successReact;
    public int categoryReact;
}
