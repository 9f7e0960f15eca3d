/*
 * Predicts the player's next symbol from their history. The latest run of patternMaxSize symbols
 * is searched for earlier in the list, the symbols that followed each earlier occurrence are
 * counted, and a counter to the most frequent one goes into symbolToPlay. If nothing matches, the
 * run is shortened by one and searched again; when no length is left, the task fails. The search
 * runs once in OnStart, and OnUpdate only reports its result.
 */
using BehaviorDesigner.Runtime.Tasks;
using IALogic;
using System.Collections.Generic;
using UnityEngine;
using Tooltip = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskCategory("UJKP/Symbol")]
[TaskDescription("SymbolPatternReconizer allow to search into the player list of symbol played to find if the player have already did the pattern once and try to evaluate the best symbol to play to counter it.")]
public class SymbolPatternReconizer : Action
{
    [Tooltip("Symbol to set")]
    public SharedIASymbol symbolToPlay;

    [Tooltip("Played player symbol list")]
    public SharedIASymbolList playerSymbolList;

    [Tooltip("Max symbol pattern size to seek")]
    public int patternMaxSize;

    private TaskStatus _status;

    public override void OnStart()
    {
        Symbol.SymbolType symbolToSet = TryFindPattern(patternMaxSize);

        if (symbolToSet != Symbol.SymbolType.None)
        {
            symbolToPlay.Value = new IASymbol(symbolToSet);
            _status = TaskStatus.Success;
        }
        else
        {
            _status = TaskStatus.Failure;
        }
    }

    public override TaskStatus OnUpdate()
    {
        return _status;
    }

    /// <summary>
    /// A size of zero or less still makes one pass, which finds nothing, so the task fails.
    /// </summary>
    private Symbol.SymbolType TryFindPattern(int patternSize)
    {
        Symbol.SymbolType symbol = Symbol.SymbolType.None;

        do
        {
            Symbol.SymbolType[] lastThrow = GetLastThrow(patternSize);

            if (lastThrow != null)
            {
                Symbol.SymbolType[] matchedSymbols = GetMatchThrow(lastThrow);
                if (matchedSymbols != null && matchedSymbols.Length > 0)
                {
                    symbol = Evaluate(matchedSymbols);
                }
            }

            if (symbol == Symbol.SymbolType.None)
                patternSize--;

        } while (symbol == Symbol.SymbolType.None && patternSize > 0);

        return symbol;
    }

    /// <summary>
    /// Counts each symbol among the follow-ups and keeps every one that reaches the highest count,
    /// so ties pass several candidates on.
    /// </summary>
    private Symbol.SymbolType Evaluate(Symbol.SymbolType[] matchedSymbols)
    {
        Symbol.SymbolType symbol = Symbol.SymbolType.None;

        if (matchedSymbols != null && matchedSymbols.Length > 0)
        {
            List<Symbol.SymbolType> mostUsedSymbols = new List<Symbol.SymbolType>();
            int rockCount = 0;
            int paperCount = 0;
            int scissorCount = 0;

            for (int i = 0; i < matchedSymbols.Length; i++)
            {
                switch (matchedSymbols[i])
                {
                    case Symbol.SymbolType.Rock:
                        rockCount++;
                        break;
                    case Symbol.SymbolType.Paper:
                        paperCount++;
                        break;
                    case Symbol.SymbolType.Scissors:
                        scissorCount++;
                        break;
                }
            }

            int maxSymbols = Mathf.Max(rockCount,paperCount,scissorCount);

            if (rockCount == maxSymbols)
                mostUsedSymbols.Add(Symbol.SymbolType.Rock);

            if (paperCount == maxSymbols)
                mostUsedSymbols.Add(Symbol.SymbolType.Paper);

            if (scissorCount == maxSymbols)
                mostUsedSymbols.Add(Symbol.SymbolType.Scissors);

            symbol = ChooseBetterSymbol(mostUsedSymbols);
        }

        return symbol;
    }

    /// <summary>
    /// One candidate yields its GetBenefit result, two go to the pair rule, and three yield the
    /// benefit of a random candidate.
    /// </summary>
    private Symbol.SymbolType ChooseBetterSymbol(List<Symbol.SymbolType> symbols)
    {
        if (symbols.Count > 0)
        {
            if (symbols.Count == 1)
                return symbols[0].GetBenefit();
            else if (symbols.Count == 2)
                return ChooseBetterSymbol(symbols[0], symbols[1]);
            else
                return symbols.GetRandomItem().GetBenefit();
        }

        return Symbol.SymbolType.None;
    }

    /// <summary>
    /// Computes both benefits. Returns the first if symbol1's disadvantage equals the second
    /// benefit, the second if symbol2's disadvantage equals the first, and otherwise a random one
    /// of the two.
    /// </summary>
    private Symbol.SymbolType ChooseBetterSymbol(Symbol.SymbolType symbol1, Symbol.SymbolType symbol2)
    {
        Symbol.SymbolType[] subSymbols = new Symbol.SymbolType[2];

        subSymbols[0] = symbol1.GetBenefit();
        subSymbols[1] = symbol2.GetBenefit();

        if (symbol1.GetDisadvantage() == subSymbols[1])
            return subSymbols[0];
        else if (symbol2.GetDisadvantage() == subSymbols[0])
            return subSymbols[1];
        else
            return subSymbols[Random.Range(0, subSymbols.Length)];

    }

    /// <summary>
    /// Returns patternMaxSize symbols, newest first, ending decal entries before the last, or null
    /// when the list is too short. For [R, P, S, R, P] and size 2, decal 0 gives [P, R] and decal 1
    /// gives [R, S].
    /// </summary>
    private Symbol.SymbolType[] GetLastThrow(int patternMaxSize, int decal = 0)
    {
        if (playerSymbolList.Value != null && playerSymbolList.Value.symbolList != null && playerSymbolList.Value.symbolList.Count >= (patternMaxSize + decal))
        {
            List<Symbol.SymbolType> lastThrow = new List<Symbol.SymbolType>();
            int firstIndex = (playerSymbolList.Value.symbolList.Count - 1 - decal);

            for (int i = firstIndex; i > (firstIndex - patternMaxSize); i--)
            {
                lastThrow.Add(playerSymbolList.Value.symbolList[i]);
            }

            return lastThrow.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Moves the window back one step at a time until GetLastThrow returns null. At each match it
    /// records the symbol at Count - decal, the one played right after that window. With [R, P, S,
    /// R, P] and [P, R], the window at decal 3 (indices 1 and 0) matches, and S is recorded.
    /// </summary>
    private Symbol.SymbolType[] GetMatchThrow(Symbol.SymbolType[] lastThrow)
    {
        List<Symbol.SymbolType> matched = new List<Symbol.SymbolType>();
        int decal = 1;
        Symbol.SymbolType[] testingPattern = null;

        do
        {
            testingPattern = GetLastThrow(lastThrow.Length, decal);

            if (IsSequenceMatched(lastThrow, testingPattern))
            {
                matched.Add(playerSymbolList.Value.symbolList[playerSymbolList.Value.symbolList.Count - decal]);
            }

            decal++;
        } while (testingPattern != null);

        return matched.ToArray();
    }

    /// <summary>
    /// Compares element by element; null, empty or unequal-length inputs never match.
    /// </summary>
    private bool IsSequenceMatched(Symbol.SymbolType[] lastThrow, Symbol.SymbolType[] pattern)
    {
        if (lastThrow == null || pattern == null || lastThrow.Length == 0 || lastThrow.Length != pattern.Length)
            return false;

        bool match = true;

        for (int i = 0; i < lastThrow.Length; i++)
        {
            if (lastThrow[i] != pattern[i]) match = false;
        }

        return match;
    }

    /// <summary>
    /// Formats a sequence such as Rock, Paper as "[ Rock - Paper ]".
    /// </summary>
    private string PrintSymbolSequence(Symbol.SymbolType[] sequence)
    {
        string log = "[";

        for (int i = 0; i < sequence.Length; i++)
        {
            log += " " + sequence[i].ToString();
            if (i < sequence.Length - 1) log += " -";
        }

        log += " ]";

        return log;
    }

}
