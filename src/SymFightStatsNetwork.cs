// Missing game type, written from its callers: what a fighter sends after each slot: its fight and its current stat modifiers.
using System;

[Serializable]
public class SymFightStatsNetwork
{
    public SymbolFightNetwork symbolsFights;
    public StatModifier statMod;
}
