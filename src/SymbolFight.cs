// Missing game type, written from its callers: one fight slot seen from the local player (first player):
// who wins the rock/paper/scissors, then how well the player reacted (FightSystem, FightInterpretor).
public class SymbolFight
{
    // Benefit: the first player's symbol wins (he must attack), Disadvantage: it loses (he must defend),
    // Draw: same symbols (the drawing mini-game decides; its winner locks Inaction).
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
    public ActionType reactType = ActionType.Inaction;
    public Symbol.SymbolType firstPlayerSymbol;
    public Symbol.SymbolType secondPlayerSymbol;
    public UserJinRai jinrai;
    public bool jinRaiSuccess;
    // Multiplier of the fighter's attack or defence for this slot, from the reaction timing.
    public float damageFactor;

    public event FightSymbolHandler EndFight;

    public SymbolFight()
    {
    }

    public SymbolFight(int fightIndex)
    {
        this.fightIndex = fightIndex;
    }

    public void FightSymbol(Symbol.SymbolType firstSymbol, Symbol.SymbolType secondSymbol)
    {
        FightSymbol(firstSymbol, secondSymbol, null);
    }

    public void FightSymbol(Symbol.SymbolType firstSymbol, Symbol.SymbolType secondSymbol, UserJinRai jinRai)
    {
        firstPlayerSymbol = firstSymbol;
        secondPlayerSymbol = secondSymbol;
        jinrai = jinRai;

        if (firstSymbol == secondSymbol)
            fightType = FightType.Draw;
        else if (Wins(firstSymbol, secondSymbol))
            fightType = FightType.Benefit;
        else
            fightType = FightType.Disadvantage;

        // A jinrai goes off when its symbol wins; on a draw only for the winner of the drawing game (see React).
        jinRaiSuccess = jinrai != null && fightType == FightType.Benefit;
    }

    static bool Wins(Symbol.SymbolType symbol, Symbol.SymbolType other)
    {
        if (symbol == Symbol.SymbolType.None)
            return false;
        return other == Symbol.SymbolType.None || symbol.GetDisadvantage() == other;
    }

    /// Resolves the player's reaction: the right action (attack on a benefit, defend on a disadvantage,
    /// Inaction for the winner of a draw) succeeds and scales the damage by the bar's category value,
    /// anything else gets the fail factor. Raises EndFight; returns the success.
    public bool React(ActionType action, MultiFillingColorBar.FillingValues reactValues)
    {
        reactType = action;

        switch (fightType)
        {
            case FightType.Benefit:
                fightSuccess = action == ActionType.Attack;
                break;
            case FightType.Disadvantage:
                fightSuccess = action == ActionType.Defend;
                break;
            default:
                fightSuccess = action == ActionType.Inaction;
                jinRaiSuccess = jinrai != null && fightSuccess;
                break;
        }

        damageFactor = fightSuccess ? reactValues.categoryValue : reactValues.minCategoryValue;

        if (EndFight != null)
            EndFight(this);

        return fightSuccess;
    }
}
