// Missing game type, written from its callers: item of FightSymbolSequences, how often a player followed a
// sequence of symbols with a given symbol (learnt in bot fights, used to predict his next symbol).
using System;

[Serializable]
public class FightSymbolSequence : BaseC
{
    public Symbol.SymbolType[] sequence = new Symbol.SymbolType[0];
    public Symbol.SymbolType nextSymbol;
    public int occurence;

    public FightSymbolSequence()
    {
    }

    public FightSymbolSequence(Symbol.SymbolType[] sequence, Symbol.SymbolType nextSymbol, int occurence)
    {
        this.sequence = sequence;
        this.nextSymbol = nextSymbol;
        this.occurence = occurence;
    }
}
