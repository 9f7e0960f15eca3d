/*
 * Fills the spirit details screen for one list item and handles its buttons and swipe navigation.
 * Open computes displayed stats from the class stat and skin and adds owned weapon and shield
 * modifiers. It also shows the three jinrai slots, equipment icons and unlock state. The buttons
 * record which slot was clicked, then switch SpiritSelectorManager to the equipment or jinrai
 * panel. A swipe wider than 50 opens the neighbouring playable spirit, and a successful unlock
 * reopens the same item and raises the SpiritBuyed event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpiritSelectorDetails : MonoBehaviour, IGoogleEvent
{
    [Header("Ressources")]
    public EquipmentRarityColors jinraiColors;
    public EquipmentRarityColors rarityColors;

    [Header("Internal Use Only")]
    public SpiritSelectorManager spiritManager = null;
    public SpiritSelectorItemList itemDisplaying = null;
    /// <summary>
    /// Set by OnEquipmentClick just before the equipment panel state is requested.
    /// </summary>
    public EquipmentType lastEquipmentClick = EquipmentType.eWeapon;
    /// <summary>
    /// Set by OnJinraiClick before the jinrai panel state is requested, and reset to None on every
    /// Open.
    /// </summary>
    public Symbol.SymbolType lastSymbolClick;

    [Header("Top UI")]
    public AnimTextValueChange moneyAnim = null;

    [Header("Spirit Infos")]
    public Text spiritName = null;
    public Image spiritLocker = null;
    public Button spiritUnlockButton = null;
    public Text spiritUnlockCost = null;

    /// <summary>
    /// Pointer state for swipe detection; as a struct held in a field, its members are updated in
    /// place on this object.
    /// </summary>
    SwapInfo _swapInfo;

    [Header("Spirit Skins")]
    public Image spiritSkin = null;
    public SkinSelector detailsSkinSelector = null;

    [Header("Spirit Stats")]
    public Text spiritPV = null;
    public Text spiritAttack = null;
    public Text spiritDefense = null;
    public Text symbolScissors = null;
    public Text symbolPaper = null;
    public Text symbolRock = null;

    [Header("Spirit Weapons")]
    public Button buttonWeapon = null;
    public Button buttonShield = null;

    public Image imageWeapon = null;
    public Image imageShield = null;

    public Image borderWeapon = null;
    public Image borderShield = null;

    public Sprite defaultWeapon = null;
    public Sprite defaultShield = null;

    [Header("Spirit Jinrais")]
    public JinraiSlotLocker[] jinraiLocker = new JinraiSlotLocker[3];

    public Image jinraiScissors = null;
    public Image jinraiPaper = null;
    public Image jinraiRock = null;

    public Sprite jinraiDefault = null;

    public Image jinraiScissorsBorder = null;
    public Image jinraiPaperBorder = null;
    public Image jinraiRockBorder = null;

    public Image avatarBtn = null;

    /// <summary>
    /// Raised with SpiritBuyed and a count of 1 after a successful unlock.
    /// </summary>
    public event System.Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    /// <summary>
    /// Matches spiritManager.GetPreviousSpirit and GetNextSpirit, so OpenNextPlayableSpirit can
    /// walk in either direction with one loop.
    /// </summary>
    delegate SpiritSelectorItemList GetSideSpirit(SpiritSelectorItemList _ItemToLookNextTo);
    public void Open(SpiritSelectorItemList _ItemToDisplay)
    {
        // Any open skin selector is closed first so it does not stay over a different spirit.
        detailsSkinSelector.Close(true);
        // The manager's edit target and the saved spirit id are updated only when the item
        // changes, so reopening the same item leaves them as they are.
        if (spiritManager.currentItemEdit != _ItemToDisplay)
        {
            spiritManager.currentItemEdit = _ItemToDisplay;
            SpiritSelectorManager.saveEditing.spiritID = _ItemToDisplay.spiritSkin.id;
        }

        itemDisplaying = _ItemToDisplay;

        spiritName.text = _ItemToDisplay.spiritSkin.Name;
        avatarBtn.sprite = _ItemToDisplay.spiritSkin.GetAvatar(string.Empty);


        // Base values come from the class stat and resistances from the spirit definition. For
        // example, maxAttack 10 with a weapon atkModifier of 3 shows 13.
        int attack = _ItemToDisplay.classStat.maxAttack;
        int defense = _ItemToDisplay.classStat.maxDefense;
        int health = _ItemToDisplay.classStat.maxHealth;
        int scissors = _ItemToDisplay.spiritSkin.scissorsRes;
        int paper = _ItemToDisplay.spiritSkin.paperRes;
        int rock = _ItemToDisplay.spiritSkin.rockRes;

        if (_ItemToDisplay.userSpirit != null)
        {
            spiritSkin.sprite = _ItemToDisplay.spiritSkin.GetSkin(_ItemToDisplay.userSpirit.GetSelectedSkinName());
            
            // Ids of zero or below mean no equipment. A weapon adds attack, all three resistances
            // and health, while a shield below adds defense instead of attack.
            if (_ItemToDisplay.userSpirit.WeaponId > 0)
            {
                UserEquipment tmp = GameManager.instance.userWeapons.list.Find(match => match.id == _ItemToDisplay.userSpirit.WeaponId);
                if (tmp != null)
                {
                    attack += tmp.statModifier.atkModifier;
                    scissors += tmp.statModifier.scissorsRes;
                    paper += tmp.statModifier.paperRes;
                    rock += tmp.statModifier.rockRes;
                    health += tmp.statModifier.healthModifier;
                }
            }

            if (_ItemToDisplay.userSpirit.ShieldId > 0)
            {
                UserEquipment tmp = GameManager.instance.userShields.list.Find(match => match.id == _ItemToDisplay.userSpirit.ShieldId);
                if (tmp != null)
                {
                    defense += tmp.statModifier.defModifier;
                    scissors += tmp.statModifier.scissorsRes;
                    paper += tmp.statModifier.paperRes;
                    rock += tmp.statModifier.rockRes;
                    health += tmp.statModifier.healthModifier;
                }
            }
        }
        else
        {
            spiritSkin.sprite = _ItemToDisplay.spiritSkin.GetSkin(string.Empty);
        }
        // Values are shown as computed, with resistances followed by a percent sign, e.g. 12%.
        spiritPV.text = string.Empty + health;
        spiritAttack.text = string.Empty + attack;
        spiritDefense.text = string.Empty + defense;
        symbolScissors.text = string.Empty + scissors + "%";
        symbolPaper.text = string.Empty + paper + "%";
        symbolRock.text = string.Empty + rock + "%";

        if (_ItemToDisplay.userSpirit != null)
        {
            spiritUnlockButton.interactable = false;
            // For an owned spirit the cost field shows only the rune count and the unlock button
            // is disabled.
            spiritUnlockCost.text = GameManager.instance.playerProfil.GetRunes(_ItemToDisplay.spiritSkin.id).ToString();
            spiritLocker.gameObject.SetActive(false);

            // Reloads the owned spirit from the user list through GetFromId with its spiritId, so
            // the slots below read that record.
            _ItemToDisplay.userSpirit = GameManager.instance.userSpirits.GetFromId(_ItemToDisplay.userSpirit.spiritId);

            JinRai jinrai = null;
            // Locker 1 and jinraiIdSlot2 drive the paper icon, locker 0 and slot 1 the rock icon,
            // and locker 2 and slot 3 the scissors icon. A locked slot has its id set to -1 on the
            // owned spirit, so it is shown empty.
            jinraiLocker[1].Init();
            if (jinraiLocker[1].IsLock)
            {
                _ItemToDisplay.userSpirit.jinraiIdSlot2 = -1;
            }
            if (_ItemToDisplay.userSpirit.jinraiIdSlot2 > 0)
            {
                // The slot id names a codex entry, whose jinRaiId names the jinrai item that gives
                // the icon; the border takes the color for its type's category.
                UserJinRai tmp = GameManager.instance.JinraisCodex.GetFromId(_ItemToDisplay.userSpirit.jinraiIdSlot2);

                if (tmp != null)
                {
                    jinrai = GameManager.instance.JinraisItems.GetFromId(tmp.jinRaiId);
                }
                tmp = null;

                if (jinrai != null)
                {
                    jinraiPaper.sprite = jinrai.icon;
                    JinRaiType tmpJinRaiType = GameManager.instance.JinraiTypes.GetFromId(jinrai.typeId);

                    if (tmpJinRaiType != null)
                    {
                        // The category value indexes jinraiColors.list directly; when the type is
                        // not found, the border keeps whatever color it had.
                        jinraiPaperBorder.color = jinraiColors.list[(int)tmpJinRaiType.category];
                    }
                }
                else
                {
                    // A missing entry falls back to the default sprite with a grey border, the
                    // same as an empty slot.
                    jinraiPaper.sprite = jinraiDefault;
                    jinraiPaperBorder.color = Color.grey;
                }
            }
            else
            {
                jinraiPaper.sprite = jinraiDefault;
                jinraiPaperBorder.color = Color.grey;
            }

            jinraiLocker[0].Init();
            if (jinraiLocker[0].IsLock)
            {
                _ItemToDisplay.userSpirit.jinraiIdSlot1 = -1;
            }
            if (_ItemToDisplay.userSpirit.jinraiIdSlot1 > 0)
            {
                UserJinRai tmp = GameManager.instance.JinraisCodex.GetFromId(_ItemToDisplay.userSpirit.jinraiIdSlot1);
                if (tmp != null)
                {
                    jinrai = GameManager.instance.JinraisItems.GetFromId(tmp.jinRaiId);
                }
                tmp = null;

                if (jinrai != null)
                {
                    jinraiRock.sprite = jinrai.icon;
                    JinRaiType tmpJinRaiType = GameManager.instance.JinraiTypes.GetFromId(jinrai.typeId);

                    if (tmpJinRaiType != null)
                    {
                        jinraiRockBorder.color = jinraiColors.list[(int)tmpJinRaiType.category];
                    }
                }
                else
                {
                    jinraiRock.sprite = jinraiDefault;
                    jinraiRockBorder.color = Color.grey;
                }
            }
            else
            {
                jinraiRock.sprite = jinraiDefault;
                jinraiRockBorder.color = Color.grey;
            }

            jinraiLocker[2].Init();
            if (jinraiLocker[2].IsLock)
            {
                _ItemToDisplay.userSpirit.jinraiIdSlot3 = -1;
            }
            if (_ItemToDisplay.userSpirit.jinraiIdSlot3 > 0)
            {
                UserJinRai tmp = GameManager.instance.JinraisCodex.GetFromId(_ItemToDisplay.userSpirit.jinraiIdSlot3);
                if (tmp != null)
                {
                    jinrai = GameManager.instance.JinraisItems.GetFromId(tmp.jinRaiId);
                }
                tmp = null;

                if (jinrai != null)
                {
                    jinraiScissors.sprite = jinrai.icon;
                    JinRaiType tmpJinRaiType = GameManager.instance.JinraiTypes.GetFromId(jinrai.typeId);

                    if (tmpJinRaiType != null)
                    {
                        jinraiScissorsBorder.color = jinraiColors.list[(int)tmpJinRaiType.category];
                    }
                }
                else
                {
                    jinraiScissors.sprite = jinraiDefault;
                    jinraiScissorsBorder.color = Color.grey;
                }
            }
            else
            {
                jinraiScissors.sprite = jinraiDefault;
                jinraiScissorsBorder.color = Color.grey;
            }


            //Weapon
            itemDisplaying.userSpirit = GameManager.instance.userSpirits.GetFromId(itemDisplaying.userSpirit.spiritId);

            UserEquipment userWeapon = GameManager.instance.userWeapons.GetFromId(GameManager.instance.userWeapons.list, itemDisplaying.userSpirit.WeaponId);
            UserEquipment userShield = GameManager.instance.userShields.GetFromId(GameManager.instance.userShields.list, itemDisplaying.userSpirit.ShieldId);

            Equipment weapon;
            Equipment shield;
            // A missing or default user equipment shows the catalog's default item.
            if (userWeapon == null || userWeapon.isDefault)
            {
                weapon = GameManager.instance.weapons.GetDefault(GameManager.instance.weapons.list);
            }
            else
            {
                weapon = GameManager.instance.weapons.GetFromId(GameManager.instance.weapons.list, userWeapon.equipmentId);
            }

            if (userShield == null || userShield.isDefault)
            {
                shield = GameManager.instance.shields.GetDefault(GameManager.instance.shields.list);
            }
            else
            {
                shield = GameManager.instance.shields.GetFromId(GameManager.instance.shields.list, userShield.equipmentId);

            }

            imageWeapon.sprite = weapon.Icon;
            // The border uses the user equipment's rarity color even when that equipment is marked
            // default; it is white only when no user equipment is found.
            borderWeapon.color = userWeapon != null ? rarityColors.list[(int)userWeapon.rarity] : Color.white;

            imageShield.sprite = shield.Icon;
            borderShield.color = userShield != null ? rarityColors.list[(int)userShield.rarity] : Color.white;
        }
        else
        {
            // Unowned playable spirits show the unlock button and "runes/cost". With 5 runes and
            // GetCurrentSpiritCost returning 20 for the current owned count, the text reads 5/20.
            if (itemDisplaying.spiritSkin.isPlayable)
            {
                spiritUnlockButton.interactable = true;
                spiritUnlockButton.gameObject.SetActive(true);
                spiritLocker.gameObject.SetActive(true);
                int spiritsCount = GameManager.instance.userSpirits.list.Count;
                spiritUnlockCost.text = GameManager.instance.playerProfil.GetRunes(_ItemToDisplay.spiritSkin.id) + "/" + GameManager.instance.spiritUnlockSteps.GetCurrentSpiritCost(spiritsCount);
            }
            else
            {
                // Unowned spirits that are not playable show only the locker, with no unlock
                // button.
                spiritUnlockButton.gameObject.SetActive(false);
                spiritLocker.gameObject.SetActive(true);
            }
            // Unowned spirits show empty jinrai slots and the default weapon and shield with white
            // borders.
            jinraiPaper.sprite = jinraiDefault;
            jinraiRock.sprite = jinraiDefault;
            jinraiScissors.sprite = jinraiDefault;

            jinraiRockBorder.color = Color.grey;
            jinraiPaperBorder.color = Color.grey;
            jinraiScissorsBorder.color = Color.grey;

            imageWeapon.sprite = defaultWeapon;
            imageShield.sprite = defaultShield;
            borderWeapon.color = Color.white;
            borderShield.color = Color.white;
        }

        lastSymbolClick = Symbol.SymbolType.None;
        gameObject.SetActive(true);

        // hasLeave starts true, so a pointer-up without a fresh pointer-down on the new item does
        // not count as a swipe.
        _swapInfo.startPosition = Vector3.zero;
        _swapInfo.endPosition = Vector3.zero;
        _swapInfo.hasLeave = true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        itemDisplaying = null;
    }

    public void OnBackClick()
    {
        spiritManager.ChangeState(SpiritSelectorManager.SpiritSelectorState.eSpiritList);
    }

    public void OnEquipmentClick(string _EquipmentType)
    {
        // Equipment and jinrai panels open only for owned spirits.
        if (itemDisplaying.userSpirit == null)
            return;
        // Any string other than "Weapon" selects the shield slot.
        lastEquipmentClick = _EquipmentType == "Weapon" ? EquipmentType.eWeapon : EquipmentType.eShield;
        spiritManager.ChangeState(SpiritSelectorManager.SpiritSelectorState.eEquipmentPanel);
    }

    public void OnJinraiClick(string symbol)
    {
        if (itemDisplaying.userSpirit == null)
            return;

        // Symbol strings are matched exactly and in lowercase; anything else leaves the state
        // unchanged.
        if (symbol == "rock")
        {
            lastSymbolClick = Symbol.SymbolType.Rock;
            spiritManager.ChangeState(SpiritSelectorManager.SpiritSelectorState.eJinraiPanel);
        }

        if (symbol == "paper")
        {
            lastSymbolClick = Symbol.SymbolType.Paper;
            spiritManager.ChangeState(SpiritSelectorManager.SpiritSelectorState.eJinraiPanel);
        }

        if (symbol == "scissors")
        {
            lastSymbolClick = Symbol.SymbolType.Scissors;
            spiritManager.ChangeState(SpiritSelectorManager.SpiritSelectorState.eJinraiPanel);
        }
    }

    public void OnUnlockSpiritClick()
    {
        // OnUnlockSpirit is handed over as the callback, so the result arrives there rather than
        // here.
        itemDisplaying.OnUnlockClick(OnUnlockSpirit);
    }

    public void OnUnlockSpirit(bool success, int sellingPrice)
    {
        if (success)
        {
            // Reopening redraws the item, now owned, with its stats, slots and equipment.
            Open(itemDisplaying);
            if (checkGoogleEvent != null)
            {
                checkGoogleEvent(GoogleEvents.GoogleEventType.SpiritBuyed,1);
            }
        }
    }

    public void OnNavigationPointerDown(BaseEventData pointerData)
    {
        // A new press arms the swipe; leaving the area before release disarms it through
        // OnNavigationPointerExit.
        _swapInfo.hasLeave = false;
        _swapInfo.startPosition = Input.mousePosition;
    }
    public void OnNavigationPointerUp(BaseEventData pointerData)
    {
        // Swipes are ignored while a tutorial is present, and the armed state is then kept until
        // exit or the next press.
        if (TutorialManager.IsPresent) return;

        if (_swapInfo.hasLeave == false)
        {
            _swapInfo.hasLeave = true;
            _swapInfo.endPosition = Input.mousePosition;
            Vector3 diff = _swapInfo.endPosition - _swapInfo.startPosition;

            // Horizontal travel beyond 50 picks the direction, and travel within 50 either way
            // does nothing. Pressing at x 100 and releasing at x 180 gives 80, so the previous
            // spirit opens; movement to the left opens the next one.
            if (diff.x > 50) //right
                OpenNextPlayableSpirit(spiritManager.GetPreviousSpirit);
            else if (diff.x < -50) //left 
                OpenNextPlayableSpirit(spiritManager.GetNextSpirit);
        }
    }
    public void OnNavigationPointerExit(BaseEventData pointerData)
    {
        _swapInfo.hasLeave = true;
    }
    void OpenNextPlayableSpirit(GetSideSpirit _GetSpiritImpl)
    {
        SpiritSelectorItemList itemToOpen = null;
        SpiritSelectorItemList previousCheckedItem = null;

        const int MAX_TENTATIVES = 20; // Sanitary break;
        // Makes up to 20 lookups until a playable spirit is found. Each lookup starts from the
        // last skipped item, or from the displayed item when there is none. Null results and
        // entries with no skin or a non-playable skin are skipped.
        for (int i = MAX_TENTATIVES; itemToOpen == null && i > 0; --i)
        {
            if (previousCheckedItem != null)
                itemToOpen = _GetSpiritImpl(previousCheckedItem);
            else
                itemToOpen = _GetSpiritImpl(itemDisplaying);

            if (itemToOpen == null || itemToOpen.spiritSkin == null || itemToOpen.spiritSkin.isPlayable == false)
            {
                previousCheckedItem = itemToOpen;
                itemToOpen = null;
            }
        }
        previousCheckedItem = null;

        // If none is found within 20 lookups, the current item stays on screen.
        if (itemToOpen == null)
            return; // There is probably something wrong in list / spirit not well inited !!

        Open(itemToOpen);
    }

    public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
    {
        // Reports only SpiritBuyed as an event this screen completes.
        if (eventType == GoogleEvents.GoogleEventType.SpiritBuyed)
            return true;
        return false;
    }

    void OnDestroy()
    {
        // Clearing the event drops all its subscribers; the other references are released along
        // with it.
        checkGoogleEvent = null;
        jinraiColors = null;
        rarityColors = null;
        spiritManager = null;
        itemDisplaying = null;
        moneyAnim = null;
        spiritName = null;
        spiritLocker = null;
        spiritUnlockButton = null;
        spiritUnlockCost = null;
        spiritSkin = null;
        detailsSkinSelector = null;
        spiritPV = null;
        spiritAttack = null;
        spiritDefense = null;
        symbolScissors = null;
        symbolPaper = null;
        symbolRock = null;
        buttonWeapon = null;
        buttonShield = null;
        imageWeapon = null;
        imageShield = null;
        borderWeapon = null;
        borderShield = null;
        defaultWeapon = null;
        defaultShield = null;
        jinraiLocker = null;
        jinraiScissors = null;
        jinraiPaper = null;
        jinraiRock = null;
        jinraiDefault = null;
        jinraiScissorsBorder = null;
        jinraiPaperBorder = null;
        jinraiRockBorder = null;
    }

    /// <summary>
    /// Swipe state: press and release positions, and whether the pointer has left or the gesture
    /// has already been used.
    /// </summary>
    struct SwapInfo
    {
        public Vector3 startPosition;
        public Vector3 endPosition;
        public bool hasLeave;
    }
}
