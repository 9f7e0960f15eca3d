/*
 * Shows one owned weapon or shield as a row in a scrollable equipment list. Display fills in the
 * icon, name, main stat, rarity colour and one StatSlot per secondary modifier, and grays the row
 * when a spirit wears the item. Clicking the row toggles an expanded state that shows the stat
 * slots and action buttons, asks the viewer to collapse other rows and re-fits the scroll zone.
 * Forge and Sell open pop-ups whose callbacks change the item or the player's battle points.
 * UnEquip resets the wearer's slot to the default item, saves and redraws the row. The
 * three-argument Display must run before the parameterless Display or UnEquip, because both read
 * the fields it stores.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpiritEquipmentItem : MonoBehaviour, IPointerClickHandler
{

    /// <summary>
    /// Per-copy data such as rarity, rolled modifiers and id; the Equipment field below holds the
    /// shared definition with type, icon, name and price.
    /// </summary>
    public UserEquipment userEquipment;
    public Equipment equipment;

    public Image icon;
    public Image equipedSpirit;
    public Image itemSlot;
    public Image equiped;

    public Text equipmentName;
    public Text mainStatLb;
    public Text mainStatValue;

    public GameObject spiritSlot;
    public GameObject statSlotPref;
    public GameObject statSlots;

    /// <summary>
    /// True while the stat slots and buttons are shown; OnPointerClick flips it and Expand keeps it
    /// in step.
    /// </summary>
    bool _expanded;

    public float expandHeigth = 280f;
    /// <summary>
    /// Spirit wearing this item, or null when unworn; it decides the gray tint, the spirit slot and
    /// whether the equip or the unequip button shows.
    /// </summary>
    public UserSpirit spirit;

    public LayoutElement layout;
    public float originalHeight;
    public GameObject buttons;

    public GameObject equipBtn;
    public GameObject unequipBtn;

    public Button thisEquipmentBtn;
    public Button forgeBtn;

    public ScrollZoneSelector scrollZoneSelector;

    /// <summary>
    /// Stores the three inputs, then draws the row; a non-null spirit marks the item as worn, shows
    /// that spirit's selected skin in the spirit slot and grays the other images.
    /// </summary>
    public void Display(UserEquipment userEquipment, Equipment equipment, UserSpirit spirit = null)
    {
        this.spirit = spirit;
        this.userEquipment = userEquipment;
        this.equipment = equipment;

        icon.sprite = equipment.Icon;
        equipmentName.text = equipment.Name;
        DisplayStat();

        SetRarity(userEquipment.rarity);
        // The scroll zone is read from the parent on each call, so the row must already sit under
        // its list parent before Display is called.
        scrollZoneSelector.scrollZone = transform.parent.GetComponent<RectTransform>();

        if (spirit == null)
        {
            spiritSlot.SetActive(false);
        }
        else if(spirit != null)
        {
            spiritSlot.SetActive(true);
            equipedSpirit.sprite = GameManager.instance.spirits.GetFromId(spirit.spiritId).GetSkin(spirit.GetSelectedSkinName());

            SetDark();
        }
    }

    /// <summary>
    /// Redraws from the stored fields; unlike the other overload it also switches to the unequip
    /// button when worn, but it does not reapply the icon, name or rarity colour.
    /// </summary>
    public void Display()
    {
        DisplayStat();
        scrollZoneSelector.scrollZone = transform.parent.GetComponent<RectTransform>();
        if (spirit == null)
        {
            spiritSlot.SetActive(false);
        }
        else
        {
            spiritSlot.SetActive(true);
            equipedSpirit.sprite = GameManager.instance.spirits.GetFromId(spirit.spiritId).GetSkin(spirit.GetSelectedSkinName());

            SetDark();

            equipBtn.SetActive(false);
            unequipBtn.SetActive(true);
        }
    }

    private void DisplayStat()
    {

        // The main stat is attack for weapons and defense for shields; the check mark shows when
        // this item's id matches that slot on the spirit currently picked in the selector. Any
        // other type leaves the labels as they were.
        switch (equipment.equipmentType)
        {
            case EquipmentType.Weapon:

                mainStatLb.text = "Atk. Power";
                mainStatValue.text = userEquipment.statModifier.atkModifier.ToString();
                if (SpiritSelector.instance != null)
                {
                    equiped.enabled = userEquipment.id == SpiritSelector.instance.currentSpiritItem.userSpirit.WeaponId;
                }
                break;
            case EquipmentType.Shield:

                mainStatLb.text = "Def. Power";
                mainStatValue.text = userEquipment.statModifier.defModifier.ToString();
                if (SpiritSelector.instance != null)
                {
                    equiped.enabled = userEquipment.id == SpiritSelector.instance.currentSpiritItem.userSpirit.ShieldId;
                }
                break;
        }

        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every old slot gets removed.
        for (int i = 0; i < statSlots.transform.childCount; i++)
        {
            Destroy(statSlots.transform.GetChild(i).gameObject);
        }

        List<StatModifierStruct> statModifiers = userEquipment.statModifier.GetStatsStruct();
        if (statModifiers.Count == 0)
        {
            forgeBtn.interactable = false;
        }

        // Builds one slot per secondary modifier and skips the one matching the main stat, which
        // is already shown above; a weapon with an attack modifier and two others gets two slots.
        for (int i = 0; i < statModifiers.Count; i++)
        {
            switch (equipment.equipmentType)
            {
                case EquipmentType.Weapon:

                    if (statModifiers[i].modifierType != StatModifier.ModifierType.Attack)
                    {
                        StatSlot ss = Instantiate(statSlotPref).GetComponent<StatSlot>();
                        ss.transform.SetParent(statSlots.transform);
                        // SetParent keeps world scale by default, so the local scale is reset to
                        // make the slot match its siblings.
                        ss.transform.localScale = Vector3.one;

                        ss.stat.text = statModifiers[i].statString;

                        // A value equal to the top of its modifier's range shows the max marker
                        // instead of the plain text.
                        if (statModifiers[i].statValue == userEquipment.GetModifierRange(statModifiers[i].modifierType).maxRange)
                        {
                            ss.max.enabled = true;
                            ss.noMaxText.enabled = false;
                        }
                        else
                        {
                            ss.max.enabled = false;
                            ss.noMaxText.enabled = true;
                        }
                    }
                    break;
                case EquipmentType.Shield:

                    if (statModifiers[i].modifierType != StatModifier.ModifierType.Defense)
                    {
                        StatSlot ss = Instantiate(statSlotPref).GetComponent<StatSlot>();
                        ss.transform.SetParent(statSlots.transform);
                        ss.transform.localScale = Vector3.one;

                        ss.stat.text = statModifiers[i].statString;

                        if (statModifiers[i].statValue == userEquipment.GetModifierRange(statModifiers[i].modifierType).maxRange)
                        {
                            ss.max.enabled = true;
                            ss.noMaxText.enabled = false;
                        }
                        else
                        {
                            ss.max.enabled = false;
                            ss.noMaxText.enabled = true;
                        }
                    }
                    break;
            }
        }

        // Forging is disabled when every modifier, the main one included, is at its maximum: three
        // modifiers all at max give 3 == 3. An empty list also gives 0 == 0.
        if (statModifiers.Count(s => s.statValue == userEquipment.GetModifierRange(s.modifierType).maxRange) == statModifiers.Count)
        {
            forgeBtn.interactable = false;
        }
    }

    /// <summary>
    /// Maps the five rarities in order to rarityColors indexes 0 to 4 on the selector, so
    /// SpiritSelector.instance must exist when this runs.
    /// </summary>
    public void SetRarity(Rarity rarity)
    {
        switch(rarity)
        {
            case Rarity.Useless:
                itemSlot.color = SpiritSelector.instance.rarityColors[0];
                break;
            case Rarity.Common:
                itemSlot.color = SpiritSelector.instance.rarityColors[1];
                break;
            case Rarity.Rare:
                itemSlot.color = SpiritSelector.instance.rarityColors[2];
                break;
            case Rarity.Fantastic:
                itemSlot.color = SpiritSelector.instance.rarityColors[3];
                break;
            case Rarity.Legendary:
                itemSlot.color = SpiritSelector.instance.rarityColors[4];
                break;
        }
    }

    /// <summary>
    /// Tints each direct child Image gray but skips itemSlot, so the rarity colour stays; deeper
    /// descendants and this object's own Image are not touched.
    /// </summary>
    public void SetDark()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Image im = transform.GetChild(i).GetComponent<Image>();
            if (im != null)
            {
                if (im != itemSlot)
                    im.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Resets the same direct child images to white, so any tint they had before SetDark is lost.
    /// </summary>
    public void SetLight()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Image im = transform.GetChild(i).GetComponent<Image>();
            if (im != null)
            {
                if (im != itemSlot)
                    im.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Opens the forge pop-up with this row and its modifiers as an array; the pop-up's result goes
    /// to the selector's ForgeCallBack, not to this item.
    /// </summary>
    public void Forge()
    {
        PopUpForge popUpForge = PopUpManager.Instance.Show(PopUpManager.PopUpType.Forge, string.Empty, string.Empty, string.Empty, null, null) as PopUpForge;
        popUpForge.Display(this,userEquipment.statModifier.GetStatsStruct().ToArray());
        popUpForge.OnExchange += new PopUpSell.ExchangeHandler(SpiritSelector.instance.ForgeCallBack);
    }

    public void UnEquip()
    {
        // Nothing changes for an unworn or linked item; the Display call at the end still runs and
        // refreshes the row.
        if (spirit != null && !equipment.linked)
        {
            switch(equipment.equipmentType)
            {
                case EquipmentType.Weapon:
                    // The check mark and the viewer's slot icon only change when this item is the
                    // one on the spirit open in the selector; the wearer's slot is reset to the
                    // default id in either case.
                    if(SpiritSelector.instance != null && equiped.enabled && SpiritSelector.instance.currentSpiritItem.userSpirit.WeaponId == userEquipment.id)
                    {
                        equiped.enabled = false;
                        SpiritEquimpentViewer.instance.weapon.Change(GameManager.instance.weapons.GetDefault<Equipment>(GameManager.instance.weapons.list).Icon);
                    }
                    spirit.WeaponId = GameManager.instance.weapons.GetDefault<Equipment>(GameManager.instance.weapons.list).id;
                    break;
                case EquipmentType.Shield:
                    if (SpiritSelector.instance != null && equiped.enabled && SpiritSelector.instance.currentSpiritItem.userSpirit.ShieldId == userEquipment.id)
                    {
                        equiped.enabled = false;
                        SpiritEquimpentViewer.instance.shield.Change(GameManager.instance.weapons.GetDefault<Equipment>(GameManager.instance.shields.list).Icon);
                    }
                    spirit.ShieldId = GameManager.instance.shields.GetDefault<Equipment>(GameManager.instance.shields.list).id;
                    break;
            }

            // Recomputes the displayed stats for the open spirit and activates loadSave before the
            // save starts.
            if(SpiritSelector.instance != null)
            {
                SpiritDisplayer.instance.SetStats(SpiritSelector.instance.currentSpiritItem);
                SpiritSelector.instance.loadSave.SetActive(true);
            }

            // Saves all user spirits; the selector's SaveCallBack is passed only when a selector
            // exists.
            if(SaveManager.instance != null)
            {
                if (SpiritSelector.instance != null)
                    SaveManager.instance.Save(GameManager.instance.userSpirits, true, SpiritSelector.instance.SaveCallBack, null);
                else
                    SaveManager.instance.Save(GameManager.instance.userSpirits, true, null, null);
            }

            // Clearing spirit before Display makes the refresh take the unworn branch, which hides
            // the spirit slot.
            spirit = null;
            unequipBtn.SetActive(false);
            equipBtn.SetActive(true);
            spiritSlot.SetActive(false);
            SetLight();

        }

        Display();
    }

    public void Sell()
    {
        PopUpSell popUp = PopUpManager.Instance.Show(PopUpManager.PopUpType.Sell, string.Empty, string.Empty, string.Empty, null, null) as PopUpSell;
        popUp.SetSellingPrice(equipment.price);
        popUp.OnExchange += new PopUpSell.ExchangeHandler(popUp_OnExhange);
    }

    /// <summary>
    /// A confirmed sale adds the price to battle points, raises the gold counter by the same amount
    /// and removes the item from its owner's collection; a cancelled sale changes nothing.
    /// </summary>
    private void popUp_OnExhange(bool success, int sellingPrice)
    {
        if (success)
        {
            GameManager.instance.playerProfil.user.battlePoint += sellingPrice;
            EquipmentSelector.instance.goldText.Add(sellingPrice);
            userEquipment.GetOwner().Remove(userEquipment);
        }
    }

    public void Equip()
    {
    }

    /// <summary>
    /// Lets one broadcast call expand or collapse every row except the given one.
    /// </summary>
    public void Expand(bool expand, SpiritEquipmentItem item)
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
            // Only collapsing makes the row's button clickable again; on expand the caller sets
            // it.
            thisEquipmentBtn.interactable = true;
        }

        _expanded = expand;
    }

    /// <summary>
    /// Waits for two frame ends, so the row's new size and the zone's size coroutine have time to
    /// apply before SelectZone runs on the zone set in Display.
    /// </summary>
    IEnumerator SetPosition()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        scrollZoneSelector.SelectZone();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_expanded)
        {
            // The assignment inside the argument sets _expanded and passes the same value, and
            // Expand then sets it again.
            Expand(_expanded = true);
            SpiritEquimpentViewer.instance.UnExpandOther(this);

            thisEquipmentBtn.interactable = false;
            StartCoroutine(SpiritEquimpentViewer.instance.scrollableZone.SetVerticalSize());
            StartCoroutine(SetPosition());
        }
        else
        {
            Expand(_expanded = false);
            thisEquipmentBtn.interactable = true;
            StartCoroutine(SpiritEquimpentViewer.instance.scrollableZone.SetVerticalSize());
            StartCoroutine(SetPosition());
        }

        // The equip or unequip button is chosen on every click, whether the row opened or closed,
        // by whether a spirit wears the item.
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
