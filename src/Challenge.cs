/*
 * Serializable base for challenge data; challengeType stays None unless a subclass constructor
 * sets it.
 */
using UnityEngine;

[System.Serializable]
public class Challenge : BaseC
{
	public enum ChallengeType
	{
		Victory,
		Health,
		Jinrai,
		Spirit,
		Symbol,
		Boost,
		Combo,
		PassiveBonus,
		Stuff,
		Reaction,
		None
	}

	public ChallengeType challengeType = ChallengeType.None;

	public Challenge() : base()
	{
	}
}
