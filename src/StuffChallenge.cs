/*
 * Serializable Stuff-type challenge on equipment: a rule kind, an equipment type (Shield by
 * default), and shield and weapon ids, both -1 by default.
 */
using UnityEngine;

[System.Serializable]
public class StuffChallenge : Challenge
{
	public enum StuffChallengeType
	{
		WithoutStuff,
		WithAType,
		WithSpecificStuff,
		None
	}

	public StuffChallengeType type = StuffChallengeType.None;
	public EquipmentType equipmentType = EquipmentType.Shield;
	public int shieldId = -1;
	public int weaponId = -1;

	public StuffChallenge() : base()
	{
		this.challengeType = ChallengeType.Stuff;
	}
}
