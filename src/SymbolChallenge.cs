/*
 * Serializable Symbol-type challenge naming one symbol with a rule kind and minimum and maximum
 * counts, the counts -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class SymbolChallenge : Challenge
{
	public enum SymbolChallengeType
	{
		WithoutOneSymbol,
		OnylWithOneSymbol,
		None
	}

	public SymbolChallengeType type = SymbolChallengeType.None;
	public Symbol.SymbolType symbol;
	public int countMax = -1;
	public int countMin = -1;

	public SymbolChallenge() : base()
	{
		this.challengeType = ChallengeType.Symbol;
	}
}
