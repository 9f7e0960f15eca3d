/*
 * Serializable Jinrai-type challenge that pairs a rule kind with one JinRaiCategory; both start as
 * None.
 */
using UnityEngine;

[System.Serializable]
public class JinraiChallenge : Challenge
{
	public enum JinraiChallengeType
	{
		WithoutJinrai,
		AllExceptOne,
		NoneExceptOne,
		None
	}

	public JinraiChallengeType type = JinraiChallengeType.None;
	public JinRaiCategory jinrai = JinRaiCategory.None;

	public JinraiChallenge() : base()
	{
		this.challengeType = ChallengeType.Jinrai;
	}
}
