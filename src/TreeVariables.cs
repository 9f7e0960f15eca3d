/*
 * Provides serializable wrappers that let behavior trees hold fight stats, gesture results,
 * symbols, a difficulty and symbol lists. The Shared classes are Behavior Designer shared
 * variables over the wrappers. Their implicit operators let a plain wrapper be assigned where the
 * shared variable is expected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[Serializable]
public class IAFight
{
    public SymFightStatsNetwork fight;

    public IAFight()
    {
        this.fight = null;
    }

    public IAFight(SymFightStatsNetwork fight)
    {
        this.fight = fight;
    }
}

[Serializable]
public class SharedIAFight : SharedVariable<IAFight>
{
    /// <summary>
    /// Each conversion makes a new shared variable, not linked to any existing one in the tree.
    /// </summary>
    public static implicit operator SharedIAFight(IAFight value) { return new SharedIAFight { Value = value }; }
}



[Serializable]
public class IAGestureResult
{
    public DrawGameplayManager.GestureResult gestureResult;

    public IAGestureResult()
    {
        gestureResult = null;
    }

    public IAGestureResult(DrawGameplayManager.GestureResult result)
    {
        gestureResult = result;
    }
}




[Serializable]
public class IASymbol
{
    public Symbol.SymbolType symbol;

    public IASymbol()
    {
        // Defaults to None rather than a real symbol.
        this.symbol = Symbol.SymbolType.None;
    }

    public IASymbol(Symbol.SymbolType symbol)
    {
        this.symbol = symbol;
    }
}

[Serializable]
public class SharedIASymbol : SharedVariable<IASymbol>
{
    public static implicit operator SharedIASymbol(IASymbol value) { return new SharedIASymbol { Value = value }; }
}



[Serializable]
public class IADifficulty
{
    /// <summary>
    /// Holds the IABase enum; this class shares its name but is a separate type.
    /// </summary>
    public IALogic.IABase.IADifficulty difficulty;

    public IADifficulty()
    {
        this.difficulty = IALogic.IABase.IADifficulty.Normal;
    }

    public IADifficulty(IALogic.IABase.IADifficulty difficulty)
    {
        this.difficulty = difficulty;
    }
}



[Serializable]
public class IASymbolList
{
    public List<Symbol.SymbolType> symbolList;

    public IASymbolList()
    {
        // Starts empty rather than null, so callers can add symbols right away.
        symbolList = new List<Symbol.SymbolType>();
    }
}

[Serializable]
public class SharedIASymbolList : SharedVariable<IASymbolList>
{
    public static implicit operator SharedIASymbolList(IASymbolList value) { return new SharedIASymbolList { Value = value }; }
}
