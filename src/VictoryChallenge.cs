/*
 * Serializable Victory-type challenge with no fields beyond the base.
 */
using UnityEngine;

[System.Serializable]
public class VictoryChallenge : Challenge
{
	public VictoryChallenge() : base()
	{
		this.challengeType = ChallengeType.Victory;
	}
}
