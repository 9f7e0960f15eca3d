/*
 * Handles an inbox message whose attachment is a weapon or shield. On init it shows the item's
 * icon, and it hides the attachment slot for empty counts or other types. Opening the message
 * shows the inventory-full popup with the equipment and a rarity parsed from attachment.other.
 * OnEquipmentLootCallback detaches itself from the matching added-item callback and deletes the
 * message on success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InBoxAdminInventoryFull : InBoxMessage {

	public GameObject attachmentObject;
	public Image attachmentImage;

	public override void Init(EmailsS msg, InBoxManager manager) {
		base.Init(msg, manager);
		HandleAttachment(message.attachment.type, message.attachment.count, message.attachment.attachmentId);
	}

	protected void HandleAttachment(EmailsS.AttachmentType attachmentType, int count, int ID) {
		// A count of zero or less hides the slot; for example, a weapon with count 0 shows
		// nothing.
		if(attachmentType == EmailsS.AttachmentType.None || count <= 0) {
			attachmentObject.SetActive(false);
		} else {
			attachmentObject.SetActive(true);
			if(message.attachment.count > 0) {
				switch (attachmentType) {
				case EmailsS.AttachmentType.Weapon:
					Equipment weapon = GameManager.instance.weapons.GetFromId(ID);
					attachmentImage.sprite = weapon.Icon;
					break;
				case EmailsS.AttachmentType.Shield:
					Equipment shield = GameManager.instance.shields.GetFromId(ID);
					attachmentImage.sprite = shield.Icon;
					break;
				default:
					attachmentObject.SetActive(false);
					break;
				}
			}
		}
	}

	protected override void OnOpenMessage() {
		PopUpMailInventoryFull popup = PopUpManager.Instance.Show(PopUpManager.PopUpType.InventoryFull, string.Empty, string.Empty, string.Empty, null) as PopUpMailInventoryFull;
		// attachment.other must hold a Rarity name, because Enum.Parse throws on anything else.
		Rarity rarity = (Rarity)Enum.Parse(typeof(Rarity), message.attachment.other);
		switch (message.attachment.type) {
		case EmailsS.AttachmentType.Weapon:
			popup.Display(GameManager.instance.weapons.GetFromId(message.attachment.attachmentId), rarity, this);
			break;
		case EmailsS.AttachmentType.Shield:
			popup.Display(GameManager.instance.shields.GetFromId(message.attachment.attachmentId), rarity, this);
			break;
		}
	}

	protected void OnEquipmentLootCallback(System.Object obj, Exception error, System.Object userState) {
		switch (message.attachment.type) {
		case EmailsS.AttachmentType.Weapon:
			// The handler is removed before the error is checked, so it runs once per subscription
			// whether or not the loot succeeded.
			GameManager.instance.userWeapons.UserWeaponAddedCallback -= OnEquipmentLootCallback;
			break;
		case EmailsS.AttachmentType.Shield:
			GameManager.instance.userShields.UserWeaponAddedCallback -= OnEquipmentLootCallback;
			break;
		}
		if(error == null) {
			Delete();
		} else {
			Debug.LogError("Failed to loot equipment");
		}
	}
}
