/*
 * Serializable challenge on passive bonus use, pairing a rule kind with a bonus id (-1 by
 * default), typed PassiveBonus like PassiveBonus itself.
 */
using UnityEngine;

[System.Serializable]
public class PassiveBonusChallenge : Challenge
{
	public enum PassiveBonusChallengeType
	{
		WithoutBonus,
		WithABonus,
		WithoutABonus,
		None
	}

	public PassiveBonusChallengeType type = PassiveBonusChallengeType.None;
	public int bonusId = -1;

	public PassiveBonusChallenge() : base()
	{
		this.challengeType = ChallengeType.PassiveBonus;
	}
}
