/*
 * Serializable Health-type challenge with a minimum health value, 30 by default.
 */
using UnityEngine;

[System.Serializable]
public class HealthChallenge : Challenge
{
	public float healthMin = 30f;

	public HealthChallenge() : base()
	{
		this.challengeType = ChallengeType.Health;
	}
}
