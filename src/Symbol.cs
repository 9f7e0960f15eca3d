// Missing game type, written from its callers: the rock/paper/scissors symbols and their rules.
public static class Symbol
{
    // Rock..Scissors are 1..3 (index + 1 of the jinrai slots); NONE and Nothing are older spellings of None.
    public enum SymbolType
    {
        None = 0,
        Rock = 1,
        Paper = 2,
        Scissors = 3,
        NONE = None,
        Nothing = None
    }

    /// The symbol that beats this one (paper beats rock, scissors beat paper, rock beats scissors).
    public static SymbolType GetBenefit(this SymbolType symbol)
    {
        switch (symbol)
        {
            case SymbolType.Rock: return SymbolType.Paper;
            case SymbolType.Paper: return SymbolType.Scissors;
            case SymbolType.Scissors: return SymbolType.Rock;
            default: return SymbolType.None;
        }
    }

    /// The symbol this one beats.
    public static SymbolType GetDisadvantage(this SymbolType symbol)
    {
        switch (symbol)
        {
            case SymbolType.Rock: return SymbolType.Scissors;
            case SymbolType.Paper: return SymbolType.Rock;
            case SymbolType.Scissors: return SymbolType.Paper;
            default: return SymbolType.None;
        }
    }
}
