/*
 * Fills the armory detail panel for one equipment card and manages the panel's lifetime. The
 * manager given to Init supplies colors, sprites, the card list and the try-equip state.
 * DisplayEquipment either answers a pending try-equip request and returns, or redraws rarity,
 * skin, main power, comparison, extra stats, set bonus and button states, then shows the panel and
 * raises Switched when the card changed. Extra stat rows are cloned from one prefab row that is
 * reused as the first row, and ResetStats destroys the clones before each redraw. Close hides the
 * panel, clears the card and raises Closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSelectorEquipmentDisplayer : MonoBehaviour
{
    /// <summary>
    /// Panel heights: 545 when no set section shows, 924 when it does.
    /// </summary>
    public int normalEquipmentHeight = 545;
    public int setEquipmentHeight = 924;

    public Color enableEffectColor = Color.green;
    
    private EquipmentSelectorManager _equipmentManager;
    private EquipmentSelectorEquipmentItem _equipmentItem;

    [Header("Window")]
    public RectTransform windowRect;

    [Header("Ressources")]
    public Sprite hammerIcon;
    public Sprite shieldIcon;

    [Header("General")]
    public CanvasGroup manageCanvas;
    public Text rarityText;
    public Text equipmentName;

    [Header("Skin")]
    public Image skinBackground;
    public Image skinBorder;
    public Image skinSetBorder;
    public Image skinIcon;
    public Text skinForgeIndice;

    [Header("Main Caracteristics")]
    public Image equipmentIcon;
    public Text equipmentPower;
    public GameObject mainMaxStat;
    public Image arrowImg;
    public Text differenceTxt;
    public GameObject comparisonParent;

    [Header("Others Caracteristics")]
    public EquipmentSelectorStatSlot caracteristicPrefab;
    /// <summary>
    /// Rows drawn last time; element 0 is the prefab row itself, so only the later rows are clones.
    /// </summary>
    private EquipmentSelectorStatSlot[] _caracteristicItems = null;

    [Header("Set bonus")]
    public GameObject setDetailsParent;

    public Text setNameTxt;

    public Image hammerSetSkinBackground;
    public Image hammerSetSkinBorder;
    public Image hammerSetSkinSetBorder;
    public Image hammerSetSkinIcon;

    public Image shieldSetSkinBackground;
    public Image shieldSetSkinBorder;
    public Image shieldSetSkinSetBorder;
    public Image shieldSetSkinIcon;

    public Image linkedSpirit;
    public GameObject linkedGo;
    public Text linkedTxt;

    public Text effectTitleTxt;
    public Text effectDescriptionTxt;


    [Header("Forge")]
    public Button forgeButton;

    private bool _tryEquip = false;

    public event Action Closed;
    public event Action Switched;

    public EquipmentSelectorEquipmentItem DisplayedEquipment { get { return _equipmentItem; } }

    public void Init(EquipmentSelectorManager manager)
    {
        _equipmentManager = manager;
    }

    /// <summary>
    /// Redraws every section from the card's user and catalog data; the previously shown card is
    /// used only to decide whether Switched fires.
    /// </summary>
    public void DisplayEquipment(EquipmentSelectorEquipmentItem equipment, EquipmentSelectorEquipmentItem compareEquipment = null)
    {
        // tryEquip mode
        if (equipment.spiritItem != null && _equipmentManager.tryEquipEquipmentCallback != null)
        {
            // A card with a spirit clicked while a try-equip callback is pending counts as a pick.
            // Only a card of the requested type reaches the callback, the request is cancelled
            // either way, and nothing is drawn.
            if (_equipmentManager.tryEquipEquipmentType == equipment.userEquipment.type)
            {
                _equipmentManager.tryEquipEquipmentCallback(equipment.spiritItem);
            }

            _equipmentManager.CancelEquipSpirit();
            return;
        }

        // Clicking any other card while a request is pending drops that request before drawing.
        if (_equipmentManager.tryEquipEquipmentCallback != null)
        {
            _equipmentManager.CancelEquipSpirit();
        }

        // Compared before _equipmentItem is replaced, so Switched fires only when a different card
        // is shown.
        bool switched = _equipmentItem != equipment;

        // Must run before _caracteristicItems is reassigned below, or the old cloned rows could no
        // longer be reached.
        ResetStats();

        // A comparison card of the other type is dropped, so attack is never compared with
        // defense.
        if (compareEquipment != null && (equipment.userEquipment.type != compareEquipment.userEquipment.type))
        {
            compareEquipment = null;
        }

        int power = 0;

        _equipmentItem = equipment;

        // main
        if (_equipmentItem != null)
        {
            // Weapons show attack with the hammer icon; any other type shows defense with the
            // shield icon.
            if (_equipmentItem.userEquipment.type == EquipmentType.Weapon)
            {
                equipmentIcon.sprite = hammerIcon;
                power = _equipmentItem.userEquipment.statModifier.atkModifier;
            }
            else
            {
                equipmentIcon.sprite = shieldIcon;
                power = _equipmentItem.userEquipment.statModifier.defModifier;
            }
        }

        // general
        if (_equipmentItem != null)
        {
            rarityText.text = "[" + TranslationManager.GetTranslationStatic(_equipmentItem.userEquipment.rarity.ToString(), "Rarity") + "]";
            // The rarity enum value indexes the manager's color, background, border and set border
            // arrays, so each array needs an entry for every rarity.
            rarityText.color = _equipmentManager.rarityColors.list[(int)_equipmentItem.userEquipment.rarity];

            equipmentName.text = _equipmentItem.equipment.name;

            // skin
            skinBackground.sprite = _equipmentManager.rarityBackgrounds[(int)_equipmentItem.userEquipment.rarity];
            skinBorder.sprite = _equipmentManager.rarityBorders[(int)_equipmentItem.userEquipment.rarity];
            // The set border starts fully transparent and is made visible only when a complete set
            // is found below.
            skinSetBorder.color = new Color(1, 1, 1, 0.0f);
            skinIcon.sprite = _equipmentItem.equipment.Icon;
            // A forged count of 3 shows as +3; zero shows nothing.
            skinForgeIndice.text = _equipmentItem.userEquipment.forgedCount > 0
                                    ? "+" + _equipmentItem.userEquipment.forgedCount.ToSpaceString()
                                    : string.Empty;

            // linked spirit
            if (equipment.spiritItem == null)
            {
                // An id above zero means a link. If the spirit lookup returns null, linkedGo keeps
                // its previous state, and it is also left as is when the card has a spiritItem.
                if (equipment.userEquipment.LinkedSpiritId > 0)
                {
                    Spirit spirit = GameManager.instance.spirits.GetFromId(equipment.userEquipment.LinkedSpiritId);
                    if (spirit != null)
                    {
                        linkedSpirit.sprite = spirit.GetAvatar();
                        linkedGo.SetActive(true);
                    }
                }
                else
                {
                    linkedGo.SetActive(false);
                }
            }

            // main
            equipmentPower.text = power.ToSpaceString();
            List<StatModifierStruct> statList = _equipmentItem.userEquipment.statModifier.GetStatsStruct();

            // Find returns the default of its element type when no Attack or Defense stat is
            // present.
            StatModifierStruct mainSmt = statList.Find(s => (s.modifierType == StatModifier.ModifierType.Attack ||
                                                            s.modifierType == StatModifier.ModifierType.Defense));

            mainMaxStat.SetActive(mainSmt.IsStatMax(_equipmentItem.equipment.equipmentType,
                                                    _equipmentItem.userEquipment.rarity));


            List<StatModifierStruct> compareStatList = null;
            if (compareEquipment != null && comparisonParent != null)
            {
                compareStatList = compareEquipment.userEquipment.statModifier.GetStatsStruct();
                StatModifierStruct compareMainSmt = compareStatList.Find(s => (s.modifierType == StatModifier.ModifierType.Attack ||
                                                                        s.modifierType == StatModifier.ModifierType.Defense));

                // The difference is compare minus shown. Shown 120 against 100 gives -20, drawn as
                // a green bonus arrow with 20; shown 80 against 100 gives 20, drawn as a red malus
                // arrow. Equal values hide the comparison.
                int differenceValue = compareMainSmt.statValue - mainSmt.statValue;

                if (differenceValue < 0)
                {
                    arrowImg.sprite = _equipmentManager.bonusArrow;
                    differenceTxt.text = Mathf.Abs(differenceValue).ToSpaceString();
                    differenceTxt.color = Color.green;

                    comparisonParent.SetActive(true);
                }
                else if (differenceValue > 0)
                {
                    arrowImg.sprite = _equipmentManager.malusArrow;
                    differenceTxt.text = Mathf.Abs(differenceValue).ToSpaceString();
                    differenceTxt.color = Color.red;
                    comparisonParent.SetActive(true);
                }
                else
                {
                    comparisonParent.SetActive(false);
                }
            }
            else if (comparisonParent != null)
            {
                comparisonParent.SetActive(false);
            }


            // caracterictics
            statList.Remove(mainSmt);
            // The main stat was removed above, so rows hold only secondary stats; for example,
            // three stats give two rows: the prefab row plus one clone.
            _caracteristicItems = new EquipmentSelectorStatSlot[statList.Count];

            // With no extra stats the prefab row is hidden but kept, because later calls reuse it.
            if (statList.Count == 0) // no caracteristics
            {
                caracteristicPrefab.gameObject.SetActive(false);
            }
            else
            {
                caracteristicPrefab.gameObject.SetActive(true);

                _caracteristicItems[0] = caracteristicPrefab;
                caracteristicPrefab.Display(_equipmentManager, statList[0], _equipmentItem.userEquipment, compareStatList);
                for (int i = 1; i < statList.Count; i++)
                {
                    EquipmentSelectorStatSlot newItem = Instantiate(caracteristicPrefab) as EquipmentSelectorStatSlot;
                    // Clones share the prefab's parent so they line up in the same layout; false
                    // keeps their local layout values.
                    newItem.transform.SetParent(caracteristicPrefab.transform.parent, false);
                    newItem.transform.localScale = Vector3.one;
                    newItem.Display(_equipmentManager, statList[i], _equipmentItem.userEquipment, compareStatList);

                    _caracteristicItems[i] = newItem;
                }
            }

            // Stays true only when a set exists, both set pieces resolve and the set has stats for
            // this rarity; every other case uses the short layout.
            bool setDisplayed = true;
            EquipmentSet set = GameManager.instance.equipmentSets.GetEquipmentSet(_equipmentItem.userEquipment);
            if (set != null)
            {
                Equipment shield, hammer;
                // The shown card supplies its own side of the set; the other piece is looked up by
                // the set's id.
                if (_equipmentItem.userEquipment.type == EquipmentType.Weapon)
                {
                    hammer = _equipmentItem.equipment;
                    shield = GameManager.instance.shields.GetFromId(set.shieldID);
                }
                else // shield
                {
                    hammer = GameManager.instance.weapons.GetFromId(set.weaponID);
                    shield = _equipmentItem.equipment;
                }

                if (shield != null && hammer != null)
                {
                    setNameTxt.text = set.GetName();
                    skinSetBorder.color = Color.white;
                    // Both set icons reuse the shown card's rarity background and borders, so both
                    // pieces display at that rarity.
                    skinSetBorder.sprite = _equipmentManager.raritySetBorders[(int)_equipmentItem.userEquipment.rarity];

                    hammerSetSkinBackground.sprite = skinBackground.sprite;
                    hammerSetSkinBorder.sprite = skinBorder.sprite;
                    hammerSetSkinSetBorder.sprite = skinSetBorder.sprite;
                    hammerSetSkinIcon.sprite = hammer.Icon;


                    shieldSetSkinBackground.sprite = skinBackground.sprite;
                    shieldSetSkinBorder.sprite = skinBorder.sprite;
                    shieldSetSkinSetBorder.sprite = skinSetBorder.sprite;
                    shieldSetSkinIcon.sprite = shield.Icon;

                    StatModifier effect = set.GetStats(_equipmentItem.userEquipment.rarity);

                    if (effect != null)
                    {
                        effectDescriptionTxt.text = effect.GetStatsString();
                        // Pieces are highlighted as worn only when the card belongs to a spirit;
                        // otherwise both are dimmed.
                        if (_equipmentItem.spiritItem != null)
                        {
                            bool hammerMatch = false, shieldMatch = false;
                            // Both pieces count only when the spirit's hammer and shield share a
                            // rarity and both ids match the set. With differing rarities, only the
                            // shown card's side lights up.
                            if (_equipmentItem.spiritItem.EquipedHammer.userEquipment.rarity == _equipmentItem.spiritItem.EquipedShield.userEquipment.rarity)
                            {
                                hammerMatch = _equipmentItem.spiritItem.EquipedHammer.equipment.id == set.weaponID;
                                shieldMatch = _equipmentItem.spiritItem.EquipedShield.equipment.id == set.shieldID;
                            }
                            else
                            {
                                if (_equipmentItem.userEquipment.type == EquipmentType.Weapon)
                                {
                                    hammerMatch = true;
                                    shieldMatch = false;
                                }
                                else
                                {
                                    hammerMatch = false;
                                    shieldMatch = true;
                                }
                            }

                            ApplyEffectColor(hammerMatch, shieldMatch);
                        }
                        else
                        {
                            ApplyEffectColor(false, false);
                        }

                        windowRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setEquipmentHeight);
                        setDetailsParent.SetActive(true);
                    }
                    else
                    {
                        setDisplayed = false;
                    }
                }
                else
                {
                    setDisplayed = false;
                }
            }
            else
            {
                setDisplayed = false;
            }
            
            if (!setDisplayed)
            {
                windowRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, normalEquipmentHeight);
                setDetailsParent.SetActive(false);
            }

            // Default equipment cannot be managed, so the manage group stops taking clicks and
            // raycasts.
            manageCanvas.interactable = manageCanvas.blocksRaycasts = !_equipmentItem.userEquipment.isDefault;
            // Forging stops at 10; for example, forgedCount 9 still allows one more.
            forgeButton.interactable = _equipmentItem.userEquipment.forgedCount < 10;

            // Opening the panel marks a new item as viewed.
            if (_equipmentItem.userEquipment.IsNew)
            {
                _equipmentItem.userEquipment.SetViewed();
            }

            // Moved to the last sibling so it draws above its parent's other children.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);

            if (switched && Switched != null)
            {
                Switched();
            }
        }
    }

    /// <summary>
    /// Draws owned pieces opaque and missing ones at 60% opacity, and lights the effect text only
    /// when both are worn. It appends the count to the set name, so one piece gives name(1/2);
    /// since it appends, the name must be reset before each call, as DisplayEquipment does.
    /// </summary>
    private void ApplyEffectColor(bool hammerEquiped, bool shieldEquiped)
    {
        int statutsCount = 0;
        Color c;

        // icons
        if (hammerEquiped)
        {
            c = hammerSetSkinBackground.color = hammerSetSkinBorder.color = hammerSetSkinSetBorder.color = hammerSetSkinIcon.color = Color.white;
            ++statutsCount;
        }
        else
        {
            c = hammerSetSkinBackground.color = hammerSetSkinBorder.color = hammerSetSkinSetBorder.color = hammerSetSkinIcon.color = new Color(1, 1, 1, 0.6f);
        }
        if (shieldEquiped)
        {
            ++statutsCount;
            c = shieldSetSkinBackground.color = shieldSetSkinBorder.color = shieldSetSkinSetBorder.color = shieldSetSkinIcon.color = Color.white;
        }
        else
        {
            c = shieldSetSkinBackground.color = shieldSetSkinBorder.color = shieldSetSkinSetBorder.color = shieldSetSkinIcon.color = new Color(1, 1, 1, 0.6f);
        }


        // effect
        if (hammerEquiped && shieldEquiped)
        {
            effectTitleTxt.color = Color.white;
            effectDescriptionTxt.color = enableEffectColor;
        }
        else
        {
            effectTitleTxt.color = effectDescriptionTxt.color = new Color(1, 1, 1, 0.6f);
        }

        setNameTxt.text += "(" + statutsCount + "/2)";
    }

    /// <summary>
    /// Starts at 1 because element 0 is the prefab row, which must survive to be cloned again.
    /// </summary>
    private void ResetStats()
    {
        if (_caracteristicItems != null)
            for (int i = 1; i < _caracteristicItems.Length; i++)
                if (_caracteristicItems[i] != null)
                    Destroy(_caracteristicItems[i].gameObject);
    }

    public void OnEquipClick()
    {
        TutorialManager.TutorialNextStep("OnWeaponEquipClick");
        _equipmentItem.OnEquipClick();
    }

    /// <summary>
    /// Returns early while the first armory tutorial is asking; otherwise it may start the forge
    /// tutorial and still goes on to the forge check.
    /// </summary>
    public void OnForgeClick()
    {
        if (TutorialManager.TutorialQuestion("FirstArmoryTuto"))
        {
            return;
        }

        if (CanLaunchForgeTutorial())
        {
            TutorialTrigger forgingTrigger = GameManager.instance.tutorialTriggers.GetFromName("Forge");

            if (forgingTrigger != null)
            {
                TutorialAsker.LaunchTutorial(forgingTrigger.id);
            }
        }

        // Forging goes ahead only up to the smith's max rarity; rarer items show a message with
        // the required smith level in place of %level%.
        if (GameManager.instance.smith.MaxRarityForgeable >= _equipmentItem.userEquipment.rarity)
        {
            _equipmentManager.CancelEquipSpirit();
            _equipmentManager.ForgeEquipment(_equipmentItem);
        }
        else
        {
            string message = TranslationManager.GetTranslationStatic("MaxRarityForgeable", "Smith");

            message = message.Replace("%level%", GameManager.instance.smith.GetLevelRequiredForRarity(_equipmentItem.userEquipment.rarity).ToSpaceString());

            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, message, TranslationManager.GetTranslationStatic("Smith", "Smith"));
        }
    }

    /// <summary>
    /// True only for a Common item while the Forge tutorial is unfinished, and only when other
    /// visible cards of the same type can cover its forge cost; for example, a cost of 3 with two
    /// other cards worth 2 each gives 4, which is enough.
    /// </summary>
    private bool CanLaunchForgeTutorial()
    {
        if (!GameManager.instance.tutorialTriggers.IsFinshied("Forge") && _equipmentItem.userEquipment.rarity == Rarity.Common)
        {
            // activeInHierarchy skips hidden cards, and the shown card is excluded so it does not
            // count toward its own forge.
            List<EquipmentSelectorEquipmentItem> neededItems = _equipmentManager.equipmentList.FindAll(e => e.equipmentType == _equipmentItem.userEquipment.type
                                                                                                        && e.gameObject.activeInHierarchy
                                                                                                        && e != _equipmentItem);

            int forgeCost = _equipmentItem.userEquipment.GetForgeCost();
            int inventoryCardCount = 0;

            for (int i = 0; i < neededItems.Count; i++)
            {
                inventoryCardCount += neededItems[i].userEquipment.GetForgeCostForRecycle();
            }

            if (inventoryCardCount >= forgeCost)
            {
                return true;
            }

        }

        return false;
    }

    public void OnRecycleClick()
    {
        _equipmentManager.CancelEquipSpirit();
        _equipmentItem.OnManageClick();
    }

    public void Close()
    {
        // Closing is blocked while either tutorial is asking.
        if (TutorialManager.TutorialQuestion("FirstArmoryTuto") || TutorialManager.TutorialQuestion("Forge"))
        {
            return;
        }

        // An already hidden panel skips cleanup, so Closed is not raised twice.
        if (gameObject.activeInHierarchy)
        {
            _equipmentManager.CancelEquipSpirit();
            _equipmentItem = null;
            gameObject.SetActive(false);

            if (Closed != null)
            {
                Closed();
            }
        }
    }
}
