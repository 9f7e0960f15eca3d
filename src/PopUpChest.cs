// Missing game type, written from its callers: opens a chest (bought, or a rank gift): draws one of its contents, gives it to
// the player and shows it.
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpChest : PopUpInfo
{
	public Image chestImage;
	public Text contentText;

	/// <summary>
	/// Not serialized, so the drawn item is not saved with the popup; it stays null when the chest
	/// draws nothing.
	/// </summary>
	[NonSerialized]
	public Chest.ChestItem content;

	/// A chest id below 1 stands for the chest of the player's level.
	public void SetupChest(int chestId)
	{
		// For example, chestId 3 looks up chest 3, while 0 or -1 takes the chest that chestRange
		// picks for the player's level.
		Chest chest = chestId > 0 ? GameManager.instance.chests.GetFromId(chestId) : GameManager.instance.chestRange.GetChestByLevel();
		if (chest == null)
		{
			Debug.LogError("PopUpChest::SetupChest : no chest " + chestId);
			// With no chest, the popup closes through its Hide animation and nothing is drawn or
			// given.
			Hide();
			return;
		}

		ChestSkin skin = GameManager.instance.chestSkins.GetFromId(chest.skinId);
		// A missing skin leaves the template's sprite in place.
		if (skin != null)
			chestImage.sprite = skin.Skin;

		content = chest.GetRandomChestItem();
		if (content != null)
			GiveContent(content);
	}

	private void GiveContent(Chest.ChestItem item)
	{
		PlayerProfil profil = GameManager.instance.playerProfil;

		switch (item.type)
		{
			case Chest.ChestItemTypes.Weapon:
			case Chest.ChestItemTypes.Shield:
				bool isWeapon = item.type == Chest.ChestItemTypes.Weapon;
				// Weapons and shields share this branch: isWeapon picks both the design list and
				// the user inventory, so the two always match.
				Equipment equipment = (isWeapon ? GameManager.instance.weapons : GameManager.instance.shields).GetFromId(item.itemId);
				// An unknown id returns before looting, so nothing is given and contentText is
				// left unchanged.
				if (equipment == null) return;
				(isWeapon ? GameManager.instance.userWeapons : GameManager.instance.userShields).Loot(equipment, item.rarity);
				contentText.text = equipment.Name;
				break;

			case Chest.ChestItemTypes.SpiritRunes:
				profil.SetRunes(new SpiritRune() { id = item.itemId, count = item.count });
				// Commit sends only the tags of what changed, here the runes.
				profil.Commit(new object[] { new UpdateTag[] { UpdateTag.Runes }, true });
				contentText.text = item.count + " " + TranslationManager.GetTranslationStatic("Runes", "Currency");
				break;

			case Chest.ChestItemTypes.PassiveBonus:
				PassiveBonus bonus = GameManager.instance.passiveBonuses.GetFromId(item.itemId);
				if (bonus == null) return;
				GameManager.instance.userPassiveBonuses.ProvisionBonus(new UserPassiveBonus() { passiveBonusId = bonus.id, name = bonus.name, count = item.count }, null, true);
				contentText.text = bonus.GetTranslatedName();
				break;

			case Chest.ChestItemTypes.JinraiParchment:
				profil.JinraiParchment += item.count;
				profil.Commit(new object[] { new UpdateTag[] { UpdateTag.JinraiParchment }, true });
				contentText.text = item.count + " " + TranslationManager.GetTranslationStatic("JinraiParchment", "Currency");
				break;
		}
	}
}
