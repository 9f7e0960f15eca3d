/*
 * Serializable Combo-type challenge with minimum and maximum combo counts, both -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class ComboChallenge : Challenge
{
	public int countMaxCombo = -1;
	public int countMinCombo = -1;

	public ComboChallenge() : base()
	{
		this.challengeType = ChallengeType.Combo;
	}
}
