/*
 * Runs the forge panel for one chosen item. ForgeEquipment fills in the item's look, its current
 * and next main stat, the scrap cost and the lock time. It then puts the manager into destroy mode
 * so that other items can be picked as recycle material. AddRecycleEquipment and
 * RemoveRecycleEquipment keep a running scrap total, and UpdateForgeButton turns the button on and
 * blocks further picks once that total reaches the cost. Update eases the XP bar toward the total
 * every frame. OnForgeClick syncs with the smith, UpdateForgeCallback forges and removes the
 * recycled items, and Close resets every counter. Init must run first because it sets the manager
 * and creates the recycle list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Timers;
using System.Collections.Generic;

public class EquipmentSelectorEquipmentForge : MonoBehaviour 
{
    /// <summary>
    /// Set by each ForgeEquipment and zeroed by Close. At -1, any scrap total already counts as
    /// enough.
    /// </summary>
    private int _scrapsNeeded = -1;
    private EquipmentSelectorManager _equipmentManager;
    private EquipmentSelectorEquipmentItem _equipmentItem;

    [Header("Skin")]
    public Image skinBackground;
    public Image skinBorder;
    public Image skinSetBorder;
    public Image skinIcon;
    public Text skinForgeIndice;

    [Header("Comparison")]
    public Sprite hammerIcon;
    public Sprite shieldIcon;
    public Image typeIcon;
    public Image nextTypeIcon;
    public Text powerText;
    public Text nextPowerText;

    [Header("XP")]
    public Text xpValueText;
    public Image xpSlider;

    [Range(0.1f, 10)]
    public float xpSpeedAnimBar = 1;

    /// <summary>
    /// _curScraps is the summed recycle value of the picked items. _targetScraps is what the bar
    /// animates toward, _animCurScraps is the value shown, and _xpAnimTime is the lerp parameter.
    /// </summary>
    private int _curScraps;
    private List<EquipmentSelectorEquipmentItem> _recycleEquipments;
    private float _xpAnimTime;
    private float _animCurScraps;
    private int _targetScraps;
    [Header("Time")]
    public Text lockTimeText;
    
    [Header("Forge")]
    public Button forgeButton;
    
    /// <summary>
    /// Kept from ForgeEquipment so that OnForgeCallback upgrades the same main stat that was shown.
    /// </summary>
    private StatModifierStruct mainStatStruct;

    public void Init(EquipmentSelectorManager manager)
    {
        _equipmentManager = manager;
        _recycleEquipments = new List<EquipmentSelectorEquipmentItem>();
    }

    public void ForgeEquipment(EquipmentSelectorEquipmentItem equipmentItem)
    {
        _equipmentItem = equipmentItem;

        if (_equipmentItem != null)
        {
            int statValue;
            int nextStatValue;

            if (_equipmentItem.userEquipment.type == EquipmentType.Weapon)
            {
                _equipmentManager.OnWeaponClick(true);
                typeIcon.sprite = nextTypeIcon.sprite = hammerIcon;
                List<StatModifierStruct> statsStructList = _equipmentItem.userEquipment.statModifier.GetStatsStruct();
                // If no Attack entry exists, List.Find returns the type's default value, and that
                // default supplies the shown stat.
                mainStatStruct = statsStructList.Find(sms => sms.modifierType == StatModifier.ModifierType.Attack);
                statValue = mainStatStruct.statValue;
                nextStatValue = GameManager.instance.userWeapons.GetNextStatValue(_equipmentItem.userEquipment, StatModifier.ModifierType.Attack, mainStatStruct);
            }
            else
            {
                _equipmentManager.OnShieldClick();
                typeIcon.sprite = nextTypeIcon.sprite = shieldIcon;
                List<StatModifierStruct> statsStructList = _equipmentItem.userEquipment.statModifier.GetStatsStruct();
                mainStatStruct = statsStructList.Find(sms => sms.modifierType == StatModifier.ModifierType.Defense);
                statValue = mainStatStruct.statValue;
                nextStatValue = GameManager.instance.userShields.GetNextStatValue(_equipmentItem.userEquipment, StatModifier.ModifierType.Defense, mainStatStruct);
            }

            skinBackground.sprite = _equipmentManager.rarityBackgrounds[(int)_equipmentItem.userEquipment.rarity];
            skinBorder.sprite = _equipmentManager.rarityBorders[(int)_equipmentItem.userEquipment.rarity];
            skinSetBorder.color = new Color(1f, 1f, 1f, 0f);
            skinIcon.sprite = _equipmentItem.equipment.Icon;
            skinForgeIndice.text = _equipmentItem.userEquipment.forgedCount > 0 ? "+" + _equipmentItem.userEquipment.forgedCount.ToSpaceString() : string.Empty;
            powerText.text = statValue.ToSpaceString();
            nextPowerText.text = nextStatValue.ToSpaceString();
            // The base cost is scaled by one plus the reduction and rounded. For example, a base
            // of 200 with a reduction of -0.25 gives 150.
            _scrapsNeeded = Mathf.RoundToInt(_equipmentItem.userEquipment.GetForgeCost() * (1 + GameManager.instance.smith.ForgeCostReduction));
            xpValueText.text = "0 / " + _scrapsNeeded.ToSpaceString();
            xpSlider.fillAmount = 0;

            var lockTime = GameManager.instance.smith.GetLockTime(_equipmentItem.userEquipment);
            lockTimeText.text = lockTime.FormatDDHHMM();
                        
            UpdateForgeButton();

            // The inventory switches to pick-to-recycle mode with tools and tabs hidden. The
            // forged item is disabled so that it can't be clicked as its own material.
            _equipmentManager.CloseEquipmentDisplayer();
            _equipmentManager.SetDestroyMode(true);
            _equipmentManager.SetToolsVisibility(false);
            _equipmentManager.SetTabsVisibility(false);

            gameObject.SetActive(true);
            _equipmentItem.Disable();
        }
    }

    void Update()
    {
        // A change in the scrap total restarts the lerp from the value now shown, so the bar keeps
        // moving from where it is.
        if (_curScraps != _targetScraps)
        {
            _targetScraps = _curScraps;
            _xpAnimTime = 0;
        }

        if (_animCurScraps != _targetScraps)
        {
            // Lerp clamps t at 1, so once _xpAnimTime reaches 1 the shown value equals the target
            // exactly and this branch stops. At speed 2 that takes at most half a second.
            _xpAnimTime += Time.deltaTime * xpSpeedAnimBar;
            _animCurScraps = Mathf.Lerp(_animCurScraps, _targetScraps, _xpAnimTime);
            xpValueText.text = Mathf.RoundToInt(_animCurScraps) + " / " + _scrapsNeeded;
            xpSlider.fillAmount = _animCurScraps / _scrapsNeeded;
        }
    }

    /// <summary>
    /// Suppose the cost is 150 and the picks are worth 100 and 60. The total of 160 meets the cost,
    /// so the button turns on and the manager blocks further picks. Unpicking the 60 brings the
    /// total to 100 and releases them.
    /// </summary>
    private void UpdateForgeButton()
    {
        forgeButton.interactable = _curScraps >= _scrapsNeeded;
        if(_curScraps >= _scrapsNeeded)
        {
            _equipmentManager.BlockSelection();
        }
        else
        {
            _equipmentManager.ReleaseSelection();
        }
        
        if(TutorialManager.TutorialQuestion("Forge") && forgeButton.interactable)
        {
          TutorialManager.TutorialNextStep("MaterialChoosen"); 
        }
    }

    public void AddRecycleEquipment(EquipmentSelectorEquipmentItem equipmentItem)
    {
        // Each call adds the item's recycle value once. Nothing checks whether the item is already
        // in the list.
        _curScraps += equipmentItem.userEquipment.GetForgeCostForRecycle();
        _recycleEquipments.Add(equipmentItem);
        UpdateForgeButton();
    }

    public void RemoveRecycleEquipment(EquipmentSelectorEquipmentItem equipmentItem)
    {
        // List.Remove drops only the first match, but the total is reduced whether or not the item
        // was found.
        _curScraps -= equipmentItem.userEquipment.GetForgeCostForRecycle();
        _recycleEquipments.Remove(equipmentItem);
        UpdateForgeButton();
    }

    public void OnForgeClick()
    {
        // Needs at least one recycle item and a total at or above the cost. Otherwise the click
        // does nothing.
        if (_recycleEquipments.Count > 0 && _scrapsNeeded <= _curScraps)
        {
            GameManager.instance.smith.UpdateSO(null, UpdateForgeCallback, null, true);
        }
    }

    /// <summary>
    /// Forge returning false means no forge slot is free, and the player sees a popup. On success,
    /// an item equipped on a spirit is unequipped first and the work continues in OnUnequiped. An
    /// unequipped item is removed from the list and destroyed right away.
    /// </summary>
    private void UpdateForgeCallback(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            if (GameManager.instance.smith.Forge(_equipmentItem.userEquipment))
            {
                if (_equipmentItem.spiritItem != null)
                {
                    _equipmentItem.Unequip(OnUnequiped);
                }
                else
                {
                    _equipmentManager.equipmentList.Remove(_equipmentItem);
                    // Unity defers Destroy until the end of the frame, so _equipmentItem's fields
                    // are still readable in the lines below.
                    Destroy(_equipmentItem.gameObject);
                    // ToArray copies the list before Close clears _recycleEquipments. Without the
                    // copy, the removal would see an empty list.
                    _equipmentManager.RemoveEquipments(_equipmentItem.userEquipment.type, _recycleEquipments.ToArray(), OnEquipmentDestroyed, null);
                    _equipmentManager.equipmentSmith.xpPointFeedBack.text = "+" + _equipmentItem.userEquipment.GetForgeXp();
                    _equipmentManager.equipmentSmith.xpPointFeedBack.gameObject.SetActive(true);
                    _equipmentManager.OnForgeClick();
                    Close();
                    // Close leaves forgeButton.interactable unchanged, so this test uses the state
                    // from the last UpdateForgeButton.
                    if(TutorialManager.TutorialQuestion("Forge") && forgeButton.interactable)
                    {
                        TutorialManager.TutorialNextStep("ForgeClick");
                    }

                }
            }
            else
            {
                PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("ForgeSlotNotAvailable", "Armory"), TranslationManager.GetTranslationStatic("Forge", "Armory"), string.Empty, null, null);
            }
        }
        else
        {
            PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors"), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors"), string.Empty, null, null);
        }
    }

    /// <summary>
    /// Runs after the unequip finishes and repeats the non-equipped branch, except that the forged
    /// item's object is kept.
    /// </summary>
    private void OnUnequiped()
    {
        _equipmentManager.RemoveEquipments(_equipmentItem.userEquipment.type, _recycleEquipments.ToArray(), OnEquipmentDestroyed, null);
        _equipmentManager.equipmentSmith.xpPointFeedBack.text = "+" + _equipmentItem.userEquipment.GetForgeXp();
        _equipmentManager.equipmentSmith.xpPointFeedBack.gameObject.SetActive(true);
        _equipmentManager.OnForgeClick();
        Close();
        if(TutorialManager.TutorialQuestion("Forge") && forgeButton.interactable)
        {
            TutorialManager.TutorialNextStep("ForgeClick");
        }

    }

    /// <summary>
    /// The inventory is refreshed only when the removal succeeds. Errors are dropped without
    /// notice.
    /// </summary>
    private void OnEquipmentDestroyed(object obj, Exception error, object userState)
    {
        if (error == null)
        {
            _equipmentManager.RefreshEquipmentInventory();
        }
    }

    /// <summary>
    /// On error it logs and closes. On success it writes the forge slot for the main stat recorded
    /// in mainStatStruct, then redraws the item and closes.
    /// </summary>
    public void OnForgeCallback(object obj, Exception error, object userState)
    {
        if (error != null)
        {
            Debug.LogError("Can't forge item : " + error.Message + ", " + error.StackTrace);
            Close();
        }
        else
        {
            if (_equipmentItem.userEquipment.type == EquipmentType.Weapon)
                GameManager.instance.userWeapons.ForgeEquipmentSlot(_equipmentItem.userEquipment, StatModifier.ModifierType.Attack, mainStatStruct);
            else
                GameManager.instance.userShields.ForgeEquipmentSlot(_equipmentItem.userEquipment, StatModifier.ModifierType.Defense, mainStatStruct);
            _equipmentItem.RefreshItem();
            Close();
        }
    }

    /// <summary>
    /// Zeroes every counter so the next ForgeEquipment starts from an empty bar, and hiding the
    /// object stops Update. _equipmentItem must be set before this runs, because Enable is called
    /// on it.
    /// </summary>
    public void Close()
    {
        _recycleEquipments.Clear();
        _targetScraps = 0;
        _animCurScraps = 0;
        _scrapsNeeded = 0;
        _curScraps = 0;
        _xpAnimTime = 0;
        _equipmentManager.SetDestroyMode(false);
        _equipmentManager.SetToolsVisibility(true);
        _equipmentManager.SetTabsVisibility(true);
        gameObject.SetActive(false);
        _equipmentItem.Enable();
    }
}
