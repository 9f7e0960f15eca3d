/*
 * Offers a weapon or shield attached to an inbox message and lets the player take it into the
 * matching inventory or delete the message. Display stores the message, equipment and rarity,
 * shows the item and picks its texts by whether the matching inventory is full. OnValidClick
 * subscribes OnEquipmentLootCallback to that inventory's added event and then loots the item. The
 * callback unsubscribes, and on success deletes the message and destroys the popup; otherwise it
 * re-enables the confirm button. The stored fields are read by the click handlers, so Display must
 * run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpMailInventoryFull : PopUpInfo
{
    public Text descriptionText = null;
    public Button confirmButton = null;
    public Text confirmText = null;

    public PopUpSell.EquipmentDescription equipmentDescription;

    private InBoxMessage _message = null;
	private Equipment _equipment = null;
    private Rarity _equipmentRarity;
	/// <summary>
	/// Stays false for any equipment type other than Weapon or Shield, since Display's switch sets
	/// it only for those two.
	/// </summary>
	private bool _inventoryFull = false;

	public void Display(Equipment equipmentItem, Rarity rarity, InBoxMessage message)
	{
        _message = message;
		_equipment = equipmentItem;
        _equipmentRarity = rarity;
		DisplayEquipment(equipmentItem, rarity);

        switch (equipmentItem.equipmentType)
        {
            case EquipmentType.Weapon:
                _inventoryFull = GameManager.instance.userWeapons.IsInventoryFull;
                break;

            case EquipmentType.Shield:
                _inventoryFull = GameManager.instance.userShields.IsInventoryFull;
                break;
        }

		// A full inventory disables confirm, leaving deletion as the only action; OnValidClick
		// also re-checks this flag.
		if(_inventoryFull)
		{
			confirmButton.interactable		= false;
			confirmText.text				= TranslationManager.GetTranslationStatic("InventoryFullShortTitle", "Emails");
			descriptionText.text			= TranslationManager.GetTranslationStatic("EquipmentInventoryFullMessage", "Emails");
		}
		else
		{
            confirmText.text                = TranslationManager.GetTranslationStatic("Take", "Inbox");
            descriptionText.text            = TranslationManager.GetTranslationStatic("EquipmentInventoryFreeMessage", "Emails");
        }
        
        transform.SetAsFirstSibling();
    }

    void DisplayEquipment(Equipment equipmentItem, Rarity rarity)
    {
        equipmentDescription.equipmentIcon.sprite = equipmentItem.Icon;
        // The rarity's integer value indexes the shared rarityColors list.
        equipmentDescription.equipmentBorder.color = GameManager.instance.rarityColors.list[(int)rarity];
        equipmentDescription.equipmentName.text = equipmentItem.name;
    }

    public void OnValidClick()
    {
        // The button is disabled at once, so a second click before the loot callback fails the
        // interactable check and does nothing.
        if (!_inventoryFull && confirmButton.interactable)
        {
            confirmButton.interactable = false;
            switch (_equipment.equipmentType)
            {
                case EquipmentType.Weapon:
                    // Subscribing before Loot means the handler is attached when the added event
                    // fires, even if Loot raises it synchronously.
                    GameManager.instance.userWeapons.UserWeaponAddedCallback += OnEquipmentLootCallback;
                    GameManager.instance.userWeapons.Loot(_equipment, _equipmentRarity, false);
                    break;

                case EquipmentType.Shield:
                    GameManager.instance.userShields.UserWeaponAddedCallback += OnEquipmentLootCallback;
                    GameManager.instance.userShields.Loot(_equipment, _equipmentRarity, false);
                    break;
            }
        }
    }

    public void OnDeleteClick()
    {
        // Also reached after a successful loot, so the message for a taken item is deleted along
        // with the popup.
        _message.Delete();
        Destroy(gameObject);
    }

    protected void OnEquipmentLootCallback(object obj, Exception error, object userState)
    {
        // Unsubscribes first so later loots do not call back into this popup.
        switch (_equipment.equipmentType)
        {
            case EquipmentType.Weapon:
                GameManager.instance.userWeapons.UserWeaponAddedCallback -= OnEquipmentLootCallback;
                break;

            case EquipmentType.Shield:
                GameManager.instance.userShields.UserWeaponAddedCallback -= OnEquipmentLootCallback;
                break;
        }

        if (error == null)
        {
            OnDeleteClick();
        }
        else
        {
            // On failure the message is kept and confirm re-enabled so the player can try again.
            confirmButton.interactable = true;
            Debug.LogError("Failed to loot equipment");
        }
	}
}
