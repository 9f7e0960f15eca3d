// Missing game type, written from its callers: a mail carrying an attachment (gift, reward); opening it gives the attachment
// to the player, then deletes the mail.
using System;
using UnityEngine;

/// <summary>
/// Mail item that, when opened, refreshes the player profile from the server and then credits the
/// attachment by its type. Currencies held in the profile are changed in memory and committed with
/// the matching UpdateTag. Energy and passive bonuses go through their own managers. In these three
/// cases OnGiven deletes the mail only when the server reports success. Equipment and chests are
/// handled locally and delete the mail at once.
/// </summary>
public class InBoxGift : InBoxMessage
{
	private bool _taking;

	protected override void OnOpenMessage()
	{
		// Taken once, however often the mail is pressed before the server answers.
		if (_taking) return;
		_taking = true;
		EmailsS.Attachment attachment = message.attachment;
		// An attachment with no type or with a count of zero or less has nothing to give, so the
		// mail is simply deleted.
		if (attachment == null || attachment.type == EmailsS.AttachmentType.None || attachment.count <= 0)
		{
			Delete();
			return;
		}

		// Fresh balances before adding to them.
		GameManager.instance.playerProfil.UpdateSO(null, OnPlayerProfilUpdated);
	}

	private void OnPlayerProfilUpdated(object obj, Exception error, object userState)
	{
		// When the refresh fails, nothing is credited and the mail stays in the box.
		if (error != null)
		{
			Debug.LogError("InBoxGift::OnPlayerProfilUpdated : " + error.Message);
			return;
		}

		EmailsS.Attachment attachment = message.attachment;
		PlayerProfil profil = GameManager.instance.playerProfil;
		UpdateTag tag;

		switch (attachment.type)
		{
			case EmailsS.AttachmentType.Gems:
				profil.user.gems += attachment.count;
				tag = UpdateTag.Gems;
				break;
			// Both money kinds add to the same battlePoint balance.
			case EmailsS.AttachmentType.Money:
			case EmailsS.AttachmentType.BattleMoney:
				profil.user.battlePoint += attachment.count;
				tag = UpdateTag.BattlePoint;
				break;
			case EmailsS.AttachmentType.ForgeScrap:
				profil.ForgeScrap += attachment.count;
				tag = UpdateTag.ForgeScrap;
				break;
			case EmailsS.AttachmentType.JinraiPerchemin:
				profil.JinraiParchment += attachment.count;
				tag = UpdateTag.JinraiParchment;
				break;
			case EmailsS.AttachmentType.SpiritRune:
			case EmailsS.AttachmentType.Runes:
				profil.SetRunes(new SpiritRune() { id = attachment.attachmentId, count = attachment.count });
				tag = UpdateTag.Runes;
				break;
			case EmailsS.AttachmentType.Energy:
				// The energy manager reports through OnGiven, which deletes the mail on success.
				EnergyMgr.instance.AddEnergy(attachment.count, OnGiven);
				return;
			case EmailsS.AttachmentType.Weapon:
			case EmailsS.AttachmentType.Shield:
				// The other field holds a Rarity enum name, and an empty value means Common.
				Rarity rarity = string.IsNullOrEmpty(attachment.other) ? Rarity.Common : (Rarity)Enum.Parse(typeof(Rarity), attachment.other);
				UserEquipments equipments = attachment.type == EmailsS.AttachmentType.Weapon ? GameManager.instance.userWeapons : GameManager.instance.userShields;
				// One Loot call per unit of count, so a count of 3 gives three copies at the same
				// rarity.
				for (int i = 0; i < attachment.count; i++)
					equipments.Loot(attachment.attachmentId, rarity);
				Delete();
				return;
			case EmailsS.AttachmentType.Chest:
				PopUpChest chest = PopUpManager.Instance.Show(PopUpManager.PopUpType.Chest, string.Empty, string.Empty) as PopUpChest;
				chest.SetupChest(attachment.attachmentId);
				Delete();
				return;
			case EmailsS.AttachmentType.PassiveBonus:
				// Like energy, the bonus is confirmed through OnGiven before the mail is deleted.
				GameManager.instance.userPassiveBonuses.ProvisionBonus(new UserPassiveBonus() { passiveBonusId = attachment.attachmentId, count = attachment.count }, OnGiven, true);
				return;
			default:
				Debug.LogError("InBoxGift : attachment " + attachment.type + " is not handled.");
				return;
		}

		// Commits only the tag of the field that changed, and OnGiven deletes the mail once the
		// commit succeeds.
		profil.Commit(new object[] { new UpdateTag[] { tag }, true }, OnGiven);
	}

	private void OnGiven(object obj, Exception error, object userState)
	{
		// On an error the mail is kept, so its attachment is not lost.
		if (error == null)
			Delete();
		else
			Debug.LogError("InBoxGift::OnGiven : " + error.Message);
	}
}
