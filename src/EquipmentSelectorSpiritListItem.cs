/*
 * Shows one spirit in the equipment selector with its avatar and two equipment items: the weapon,
 * shown as the hammer, and the shield. The caller fills equipmentManager, userSpirit and
 * spiritSkin, then calls SetupEquipments. That method links both child items back to this item,
 * the displayer and the manager, and picks which owned equipment each shows from the spirit's
 * weapon and shield ids. UpdateEquipment redoes that lookup for one slot, RefreshItem reloads the
 * spirit from GameManager and redraws, and the animation methods forward to the matching child.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays spirit informations
/// </summary>
public class EquipmentSelectorSpiritListItem : MonoBehaviour
{
    /// <summary>
    /// The equipment manager.
    /// </summary>
    [HideInInspector]
    public EquipmentSelectorManager equipmentManager;

    /// <summary>
    /// The spirit.
    /// </summary>
    [HideInInspector]
    public UserSpirit userSpirit;

    /// <summary>
    /// The spirit skin.
    /// </summary>
    [HideInInspector]
    public Spirit spiritSkin;

    [Header("Spirit")]
    /// <summary>
    /// Spirit avatar.
    /// </summary>
    public Image spiritAvatar;
    public Image spiritBackground;

    [Header("Equipments")]
    /// <summary>
    /// Spirit hammer
    /// </summary>
    public EquipmentSelectorEquipmentItem spiritHammer;

    /// <summary>
    /// Spirit shield
    /// </summary>
    public EquipmentSelectorEquipmentItem spiritShield;

    /// <summary>
    /// Whether the item has been refreshed once
    /// </summary>
    private bool _init;

    /// <summary>
    /// Gets the spirit's hammer
    /// </summary>
    /// <value>Spirit's hammer</value>
    public EquipmentSelectorEquipmentItem EquipedHammer
    {
        get
        {
            return spiritHammer;
        }
    }

    /// <summary>
    /// Gets the spirit's shield
    /// </summary>
    /// <value>Spirit's shield</value>
    public EquipmentSelectorEquipmentItem EquipedShield
    {
        get
        {
            return spiritShield;
        }
    }

    /// <summary>
    /// Sets the spirit up
    /// </summary>
    public void SetupEquipments(EquipmentSelectorEquipmentDisplayer equipmentDisplayer)
    {
        // The back-references are set before InitEquipment, so the child's RefreshItem(true) call
        // at the end of it runs with these fields already filled.
        spiritHammer.spiritItem = this;
        spiritShield.spiritItem = this;

        spiritHammer.equipmentDisplayer = equipmentDisplayer;
        spiritShield.equipmentDisplayer = equipmentDisplayer;

        spiritHammer.equipmentManager = equipmentManager;
        spiritShield.equipmentManager = equipmentManager;

        InitEquipment(spiritHammer, EquipmentType.Weapon);
        InitEquipment(spiritShield, EquipmentType.Shield);
    }

    /// <summary>
    /// Inits the equipment.
    /// </summary>
    private void InitEquipment(EquipmentSelectorEquipmentItem equipmentItem, EquipmentType type)
    {
        // Any type other than Weapon is handled as a shield.
        if (type == EquipmentType.Weapon)
        {
            equipmentItem.userEquipment = GameManager.instance.userWeapons.GetFromId(userSpirit.WeaponId);
            // If the spirit's weapon id matches no owned weapon, the item falls back to the
            // default entry of the owned weapons.
            if (equipmentItem.userEquipment == null)
            {
                equipmentItem.userEquipment = GameManager.instance.userWeapons.GetDefault();
            }
            // The catalogue definition is found through the owned item's equipmentId; its Name is
            // used below to rename the GameObject.
            equipmentItem.equipment = GameManager.instance.weapons.GetFromId(equipmentItem.userEquipment.equipmentId);
        }
        else
        {
            equipmentItem.userEquipment = GameManager.instance.userShields.GetFromId(userSpirit.ShieldId);
            if (equipmentItem.userEquipment == null)
            {
                equipmentItem.userEquipment = GameManager.instance.userShields.GetDefault();
            }
            equipmentItem.equipment = GameManager.instance.shields.GetFromId(equipmentItem.userEquipment.equipmentId);
        }

        equipmentItem.equipmentType = type;

        equipmentItem.gameObject.name = equipmentItem.equipment.Name;

        equipmentItem.RefreshItem(true);
    }

    /// <summary>
    /// Only the slot of the given type is redone, and any non-weapon type means the shield. The ids
    /// are read from the cached userSpirit, which RefreshItem replaces with a fresh copy.
    /// </summary>
    public void UpdateEquipment(EquipmentType type)
    {
        if (type == EquipmentType.Weapon)
        {
            InitEquipment(spiritHammer, EquipmentType.Weapon);
        }
        else
        {
            InitEquipment(spiritShield, EquipmentType.Shield);
        }
    }

    /// <summary>
    /// Refreshs the item
    /// </summary>
    public void RefreshItem()
    {
        // Nothing to redraw until a spirit has been assigned.
        if (userSpirit == null)
        {
            return;
        }
        
        // The spirit is fetched again by its id, so changes stored in GameManager since the last
        // refresh appear here.
        userSpirit = GameManager.instance.userSpirits.GetFromId(userSpirit.spiritId);

        spiritHammer.RefreshItem(false);
        spiritShield.RefreshItem(false);

        // The avatar comes from spiritSkin, chosen by the skin name currently selected on the
        // spirit.
        spiritAvatar.sprite = spiritSkin.GetAvatar(userSpirit.GetSelectedSkinName());

        _init = true;
    }

    /// <summary>
    /// Animates the slot
    /// </summary>
    /// <param name="type">Type</param>
    public void AnimateSlot(EquipmentType type)
    {
        // Non-weapon types animate the shield.
        if (type == EquipmentType.Weapon)
        {
            spiritHammer.AnimateSelection();
        }
        else
        {
            spiritShield.AnimateSelection();
        }
    }
    
    /// <summary>
    /// Stop every equipments
    /// </summary>
    public void CancelSelectionAnimation()
    {
        spiritHammer.CancelSelectionAnimation();
        spiritShield.CancelSelectionAnimation();
    }
}
