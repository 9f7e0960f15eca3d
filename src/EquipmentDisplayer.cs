/*
 * Details panel for equipment. Display records the clicked tile as EquipmentSelector's current
 * item and shows its name. It then finds the catalogue equipment by id for the tile's type,
 * removes the old EquipmentStatSlot children from equipmentInfo and shows the catalogue skin as
 * the avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentDisplayer : ItemDisplayer
{
    
    public Text mainStat;
    public GameObject slotStatPref;
    public RectTransform equipmentInfo;
    public SpiritEquimpentViewer equipmentViewer;

	void Start () {
	
	}
	
	
	void Update () {
	}

    public override void Display(DisplayableItem displayableItem)
    {
        EquipmentSelector.instance.currentItem = displayableItem;
        // The cast throws InvalidCastException for any tile that is not an EquipmentItem.
        EquipmentItem item = (EquipmentItem)displayableItem;
        itemName.text = item.equipment.Name;
        Equipment equip = null;
        switch (item.equipment.equipmentType)
        {
            
            case EquipmentType.Weapon:
                equip = GameManager.instance.weapons.GetFromId<Equipment>(GameManager.instance.weapons.list, item.equipment.id);
                break;
            case EquipmentType.Shield:
                equip = GameManager.instance.weapons.GetFromId<Equipment>(GameManager.instance.shields.list, item.equipment.id);
                break;
        }
        for (int i = 0; i < equipmentInfo.transform.childCount; i++)
        {
            EquipmentStatSlot slot = equipmentInfo.transform.GetChild(i).GetComponent<EquipmentStatSlot>();
            if (slot != null)
            {
                Destroy(slot.gameObject);
            }
        }
        // The equipment type must be Weapon or Shield; for any other type equip is still null here
        // and reading Skin throws.
        avatar.sprite = equip.Skin;
    }
}
