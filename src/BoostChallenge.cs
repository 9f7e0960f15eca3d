/*
 * Serializable Boost-type challenge with a maximum count, -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class BoostChallenge : Challenge
{
	public int countMax = -1;

	public BoostChallenge() : base()
	{
		challengeType = ChallengeType.Boost;
	}
}
