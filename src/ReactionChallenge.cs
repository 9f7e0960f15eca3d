/*
 * Defines a Reaction-type challenge with a time range and a RoundChallenge with a round range;
 * every bound is -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class ReactionChallenge : Challenge
{
	public float timeMin = -1f;
	public float timeMax = -1f;

	public ReactionChallenge() : base()
	{
		this.challengeType = ChallengeType.Reaction;
	}
}

[System.Serializable]
public class RoundChallenge : Challenge
{
    public int roundMax = -1;
    public int roundMin = -1;

    /// <summary>
    /// Sets no challengeType, so it stays None.
    /// </summary>
    public RoundChallenge() : base()
    {
    }
}
