// Missing game type, written from its callers: the handler of a resolved symbol fight (SymbolFight.EndFight).
public delegate void FightSymbolHandler(SymbolFight fight);
