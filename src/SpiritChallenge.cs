/*
 * Serializable Spirit-type challenge naming one spirit id, -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class SpiritChallenge : Challenge
{
	public int spiritId = -1;

	public SpiritChallenge() : base()
	{
		this.challengeType = ChallengeType.Spirit;
	}
}
