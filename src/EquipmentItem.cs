/*
 * A Unity UI list entry for one owned weapon or shield. Display fills it from the player's copy
 * and its catalogue entry: the main stat, the extra stat slots, a rarity colour and the spirit
 * wearing it, if any. Clicks either toggle the entry for bulk selling or expand it to show stats
 * and equip buttons while the selector collapses the other entries. Sell and Forge open popups; a
 * successful sale credits battle points, removes the item from the user's list, saves and destroys
 * this entry. Most actions go through EquipmentSelector.instance, so that singleton must exist
 * while this entry is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class EquipmentItem : DisplayableItem, IPointerClickHandler
{
    public Text Level;
    public Text mainStat;
    public Image slotBorder;
    public UserEquipment userEquipment;
    public Equipment equipment;
    public Image icon;
    public Image equipedSpirit;
    public Image itemSlot;
    public Image checkedImg;
    public Text equipmentName;
    public Text mainStatLb;
    public Text mainStatValue;
    public GameObject spiritSlot;
    public GameObject statSlotPref;
    public GameObject statSlots;
    /// <summary>
    /// When true, Display skips the name, stats, rarity and scroll zone, and clicks outside Destroy
    /// mode do nothing.
    /// </summary>
    private bool _unequip;
    /// <summary>
    /// Whether the stat slots and buttons are shown; Expand keeps it in step with them.
    /// </summary>
    private bool _expanded;
    public UserSpirit spirit;
    public LayoutElement layout;
    public GameObject buttons;
    public GameObject equipBtn;
    public GameObject unequipBtn;
    public Button thisEquipmentBtn;
    public Button forgeBtn;
    public ScrollZoneSelector scrollZoneSelector;
    public GridSizeAdaptor scrollableZone;

    /// <summary>
    /// When spirit is null and unequip is true, the spirit slot is left as it was. A worn item is
    /// greyed out with SetDark.
    /// </summary>
    public void Display(UserEquipment userEquipment, Equipment equipment, GridSizeAdaptor scrollableZone, UserSpirit spirit = null, bool unequip = false)
    {
        this.spirit = spirit;
        this.scrollableZone = scrollableZone;
        this.userEquipment = userEquipment;
        this.equipment = equipment;
        this._unequip = unequip;
        icon.sprite = equipment.Icon;
        if (!unequip)
        {
            equipmentName.text = equipment.Name;
            DisplayStat();
            SetRarity(userEquipment.rarity);
            // Takes the grandparent's RectTransform, so the entry must sit two levels below the
            // scrolling area.
            scrollZoneSelector.scrollZone = transform.parent.parent.GetComponent<RectTransform>();
        }
        if (spirit == null && !unequip)
        {
            spiritSlot.SetActive(false);
        }
        else if (spirit != null)
        {
            spiritSlot.SetActive(true);
            equipedSpirit.sprite = GameManager.instance.spirits.GetFromId(spirit.spiritId).GetSkin(spirit.GetSelectedSkinName());
            SetDark();
        }
    }

    /// <summary>
    /// Sets the main stat label and value. It ticks checkedImg when this item's id matches the
    /// weapon or shield of the spirit currently open in SpiritSelector. It then rebuilds one slot
    /// per extra stat. Types other than Weapon and Shield leave the label unchanged.
    /// </summary>
    public void DisplayStat()
    {
        switch (this.equipment.equipmentType)
        {
            case EquipmentType.Weapon:
                mainStatLb.text = "Atk. Power";
                mainStatValue.text = userEquipment.statModifier.atkModifier.ToString();
                if (SpiritSelector.instance != null)
                    checkedImg.enabled = userEquipment.id == SpiritSelector.instance.currentSpiritItem.userSpirit.WeaponId;
                break;
            case EquipmentType.Shield:
                mainStatLb.text = "Def. Power";
                mainStatValue.text = userEquipment.statModifier.defModifier.ToString();
                if (SpiritSelector.instance != null)
                    checkedImg.enabled = userEquipment.id == SpiritSelector.instance.currentSpiritItem.userSpirit.ShieldId;
                break;
        }

        // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed while
        // this loop runs by index.
        for (int i = 0; i < statSlots.transform.childCount; i++)
        {
            Destroy(statSlots.transform.GetChild(i).gameObject);
        }

        List<StatModifierStruct> mod = userEquipment.statModifier.GetStatsStruct();
        // An item with no modifiers has nothing to reroll, so forging is turned off.
        if (mod.Count == 0)
        {
            forgeBtn.interactable = false;
        }
        // The main stat is skipped here because it is already shown above: Attack for weapons,
        // Defense for shields. Each other stat shows the max marker only when its value equals the
        // top of its range.
        for (int i = 0; i < mod.Count; i++)
        {
            StatSlot slot;
            switch (this.equipment.equipmentType)
            {
                case EquipmentType.Weapon:
                    if (mod[i].modifierType != StatModifier.ModifierType.Attack)
                    {
                        slot = Instantiate(statSlotPref).GetComponent<StatSlot>();
                        slot.transform.SetParent(statSlots.transform);
                        slot.transform.localScale = Vector3.one;
                        slot.stat.text = mod[i].statString;
                        if (mod[i].statValue == userEquipment.GetModifierRange(mod[i].modifierType).maxRange)
                        {
                            slot.max.enabled = true;
                            slot.noMaxText.enabled = false;
                        }
                        else
                        {
                            slot.max.enabled = false;
                            slot.noMaxText.enabled = true;
                        }
                    }
                    break;
                case EquipmentType.Shield:
                    if (mod[i].modifierType != StatModifier.ModifierType.Defense)
                    {
                        slot = Instantiate(statSlotPref).GetComponent<StatSlot>();
                        slot.transform.SetParent(statSlots.transform);
                        slot.transform.localScale = Vector3.one;
                        slot.stat.text = mod[i].statString;
                        if (mod[i].statValue == userEquipment.GetModifierRange(mod[i].modifierType).maxRange)
                        {
                            slot.max.enabled = true;
                            slot.noMaxText.enabled = false;
                        }
                        else
                        {
                            slot.max.enabled = false;
                            slot.noMaxText.enabled = true;
                        }
                    }
                    break;
            }
        }

        // Forging is also disabled when every modifier is already at its maximum. This method only
        // ever disables forgeBtn and never re-enables it.
        if (mod.Count(s => s.statValue == userEquipment.GetModifierRange(s.modifierType).maxRange) == mod.Count)
        {
            forgeBtn.interactable = false;
        }
    }

    /// <summary>
    /// The colour index follows the rarity order from Useless at 0 to Legendary at 4; any other
    /// value leaves the colour unchanged.
    /// </summary>
    public void SetRarity(Rarity rarity)
    {
        
        switch (rarity)
        {
            case Rarity.Useless:
                itemSlot.color = EquipmentSelector.instance.rarityColors[0];
                break;
            case Rarity.Common:
                itemSlot.color = EquipmentSelector.instance.rarityColors[1];
                break;
            case Rarity.Rare:
                itemSlot.color = EquipmentSelector.instance.rarityColors[2];
                break;
            case Rarity.Fantastic:
                itemSlot.color = EquipmentSelector.instance.rarityColors[3];
                break;
            case Rarity.Legendary:
                itemSlot.color = EquipmentSelector.instance.rarityColors[4];
                break;
        }
    }

    /// <summary>
    /// Greys only the direct children's images, not nested ones. The itemSlot image is excluded so
    /// it keeps its rarity colour.
    /// </summary>
    public void SetDark()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Image img = transform.GetChild(i).GetComponent<Image>();
            if (img != null && img != itemSlot)
            {
                img.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Reverses SetDark by setting the same direct-child images back to white.
    /// </summary>
    public void SetLight()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Image img = transform.GetChild(i).GetComponent<Image>();
            if (img != null && img != itemSlot)
            {
                img.color = Color.white;
            }
        }
    }

    /// <summary>
    /// The sale itself happens in popUp_OnExhange, once the popup reports its result.
    /// </summary>
    public void Sell()
    {
        PopUpSell popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.Sell) as PopUpSell;
        popUp.SetSellingPrice(equipment.price);
        popUp.OnExchange += popUp_OnExhange;
    }

    /// <summary>
    /// On success it credits the price to battle points and the gold display, then shows the
    /// loading indicator and saves the profile. It removes the item from the matching user list and
    /// saves that list, with SaveCallBack handling completion. Finally it drops and destroys this
    /// entry and resizes the zone. A failed exchange changes nothing.
    /// </summary>
    private void popUp_OnExhange(bool success, int sellingPrice)
    {
        if (success)
        {
            GameManager.instance.playerProfil.user.battlePoint += sellingPrice;
            EquipmentSelector.instance.goldText.Add(sellingPrice);
            EquipmentSelector.instance.loadSave.SetActive(true);
            SaveManager.instance.Save(GameManager.instance.playerProfil, true);
            switch (equipment.equipmentType)
            {
                case EquipmentType.Weapon:
                    GameManager.instance.userWeapons.Remove(userEquipment);
                    SaveManager.instance.Save(GameManager.instance.userWeapons, false, EquipmentSelector.instance.SaveCallBack);
                    break;
                case EquipmentType.Shield:
                    GameManager.instance.userShields.Remove(userEquipment);
                    SaveManager.instance.Save(GameManager.instance.userShields, false, EquipmentSelector.instance.SaveCallBack);
                    break;
            }

            EquipmentSelector.instance.equipmentList.Remove(this);
            Destroy(gameObject);
            EquipmentSelector.instance.ResizeZone();

        }
    }

    /// <summary>
    /// Called for every entry when one expands; the entry passed in is skipped so it stays open.
    /// </summary>
    public void Expand(bool expand, EquipmentItem item)
    {
        if (item != this)
        {
            Expand(expand);
        }
    }

    public void Expand(bool expand)
    {
        if (expand)
        {
            statSlots.SetActive(true);
            buttons.SetActive(true);

        }
        else
        {
            statSlots.SetActive(false);
            buttons.SetActive(false);
            // Collapsing re-enables the entry button, which OnPointerClick disables on expanding.
            thisEquipmentBtn.interactable = true;
        }
        _expanded = expand;
    }

    /// <summary>
    /// Waits two end-of-frames so the size change from SetVerticalSize can be applied before
    /// SelectZone scrolls to this entry.
    /// </summary>
    IEnumerator SetPosition()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        scrollZoneSelector.SelectZone();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // In Destroy mode a click toggles the sell tick and adjusts the total shown in goldSell.
        // For example, with a total of "120" and a price of 30, ticking gives "150" and unticking
        // returns "120".
        if (EquipmentSelector.instance.mode == ItemSelector.Mode.Destroy)
        {
            checkedImg.enabled = !checkedImg.enabled;
            int gold = int.Parse(EquipmentSelector.instance.goldSell.text);
            if (checkedImg.enabled)
                EquipmentSelector.instance.goldSell.text = (gold + equipment.price).ToString();
            else
                EquipmentSelector.instance.goldSell.text = (gold - equipment.price).ToString();
        }
        else if (!_unequip)
        {
            if (!_expanded)
            {
                // The assignment sets _expanded to true and passes that same value to Expand.
                Expand(_expanded = true);
                EquipmentSelector.instance.UnExpandOther(this);
                thisEquipmentBtn.interactable = false;
                StartCoroutine(scrollableZone.SetVerticalSize());
                StartCoroutine(SetPosition());
            }
            // These run on every click, even when the entry is already expanded, so the buttons
            // always match whether a spirit wears the item.
            if (spirit == null)
            {
                equipBtn.SetActive(true);
                unequipBtn.SetActive(false);
            }
            else
            {
                equipBtn.SetActive(false);
                unequipBtn.SetActive(true);
            }
        }
    }

    /// <summary>
    /// EquipmentSelector.ForgeCallBack handles the popup's result.
    /// </summary>
    public void Forge()
    {
        PopUpForge popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.Forge) as PopUpForge;
        popUp.OnExchange += EquipmentSelector.instance.ForgeCallBack;
    }

    /// <summary>
    /// Removes and destroys the entry without saving or changing the user's equipment lists.
    /// </summary>
    public override void Recycle()
    {
        EquipmentSelector.instance.equipmentList.Remove(this);
        Destroy(gameObject);
    }
    /// <summary>
    /// Does nothing when no spirit wears the item or the equipment is linked. Otherwise it puts the
    /// catalogue's default weapon or shield id on the spirit, saves all user spirits, then clears
    /// the spirit and swaps the buttons back to Equip.
    /// </summary>
    public void UnEquip()
    {
        if (spirit != null)
        {
            if (!equipment.linked)
            {
                switch (equipment.equipmentType)
                {
                    case EquipmentType.Weapon:
                        spirit.WeaponId = GameManager.instance.weapons.GetDefault<Equipment>(GameManager.instance.weapons.list).id;
                        break;
                    case EquipmentType.Shield:
                        spirit.ShieldId = GameManager.instance.shields.GetDefault<Equipment>(GameManager.instance.shields.list).id;
                        break;
                }
                EquipmentSelector.instance.loadSave.SetActive(true);
                SaveManager.instance.Save(GameManager.instance.userSpirits, true, EquipmentSelector.instance.SaveCallBack);
                spirit = null;
                unequipBtn.SetActive(false);
                equipBtn.SetActive(true);
                spiritSlot.SetActive(false);
            }
        }
    }
}
