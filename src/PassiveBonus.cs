/*
 * Describes a passive bonus as challenge data of type PassiveBonus, with its name and description
 * translations looked up under the context "BonusID" plus its id.
 */
using UnityEngine;

[System.Serializable]
public class PassiveBonus : Challenge
{
	public PassiveBonusType type;
	public string description = string.Empty;

	public PassiveBonus() : base()
	{
		challengeType = ChallengeType.PassiveBonus;
		id = 7;
	}

	public Sprite icon
	{
		get
		{
			// Looked up by the key "icon" on each access, with no caching.
			return this.GetObject<Sprite>("icon");
		}
	}

	public string GetTranslatedName()
	{
		// For id 7 this asks for key "Name" in context "BonusID7".
		return TranslationManager.GetTranslationStatic("Name", "BonusID" + id);
	}

	public string GetTranslatedDescription()
	{
		return TranslationManager.GetTranslationStatic("Description", "BonusID" + id);
	}
}
