/*
 * Runs the armory menu: a list of the player's spirits with their equipped weapon and shield, and
 * a scrollable inventory of unequipped, non-default, non-forging equipment with placeholder rows
 * for free slots. Entering the menu builds the spirit list first and then the equipment list,
 * because deciding whether an item is equipped and counting free slots both read the spirit list.
 * One shared static instance lets other menus open the panel at a spirit or item, switch tabs, or
 * refresh it. Destroy mode collects items to recycle into scrap. Buying space adds inventory slots
 * for the current tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSelectorManager : MenuHolder, IGoogleEvent
{
	[HideInInspector]
	public List<EquipmentSelectorSpiritListItem> spiritList = new List<EquipmentSelectorSpiritListItem>();

	[HideInInspector]
	public List<EquipmentSelectorEquipmentItem> equipmentList = new List<EquipmentSelectorEquipmentItem>();

	/// <summary>
	/// Items picked in destroy mode while the forge panel is closed. DestroySelected reads it, and
	/// every SetDestroyMode call empties it.
	/// </summary>
	[HideInInspector]
	private List<EquipmentSelectorEquipmentItem> _equipmentToDestroy = new List<EquipmentSelectorEquipmentItem>();

	[HideInInspector]
	public List<EquipmentSelectorEmptyEquipment> emptyList = new List<EquipmentSelectorEmptyEquipment>();

	[Space(10f)]
	public AnimTextValueChange moneyAnim;
	public AnimTextValueChange gemsAnim;

	[Header("Global")]
	public Sprite[] rarityBackgrounds;

	public Sprite[] rarityBorders;

	public Sprite[] raritySetBorders;

	public EquipmentRarityColors rarityColors;

	public Button buySpaceBtn;

	[Header("Spirit List")]
	public RectTransform spiritListVertical;

	public GameObject spiritListItemPrefab;

	public EquipmentSelectorEquipmentDisplayer spiritEquipmentDisplayer;

	public Sprite magicListBackground;

	public Sprite defenseListBackground;

	public Sprite attackListBackground;

	public Sprite bonusArrow;

	public Sprite malusArrow;

	[Header("Equipment List")]
	public RectTransform equipmentListVertical;

	public GameObject equipmentListItemPrefab;

	public GameObject equipmentListEmptyPrefab;

	public Text freeSpace;

	/// <summary>
	/// Counts successful removal callbacks in OnDestroySelected. DestroySelected expects two, one
	/// for weapons and one for shields.
	/// </summary>
	private int destroyedSelectedCount;

	/// <summary>
	/// Scrap total summed in DestroySelected before the items are destroyed, then granted once both
	/// removal callbacks succeed.
	/// </summary>
	private int destroyedScrapToGive;

	public Text scrapCount;

	public LayoutElementDisplayer cancelDestroyDisplayer;

	public GameObject toolsGO;

	public EquipmentSelectorEquipmentDisplayer equipmentDisplayer;

	/// <summary>
	/// Callback stored by EquipSpirit for the spirit slot the player picks next. CancelEquipSpirit
	/// clears it.
	/// </summary>
	public Action<EquipmentSelectorSpiritListItem> tryEquipEquipmentCallback;

	public EquipmentType tryEquipEquipmentType;

	[Header("Sorting")]
	public Dropdown dropDownSorting;

	/// <summary>
	/// Chooses the branch in OrderEquipments. Nothing in this class assigns it, so it keeps its
	/// default, the first enum member.
	/// </summary>
	private EquipmentSelectorManager.EquipmentSorting _equipmentSorting;

	/// <summary>
	/// Active inventory tab (Weapon or Shield). RefreshEquipmentList filters by it, buying space
	/// targets it, and CloseEquipmentDisplayerAndUpdate restores it.
	/// </summary>
	private EquipmentSelectorManager.Sorting _sorting;

	public Image weaponTab;

	public Image shieldTab;

	public Text weaponTxt;

	public Text shieldTxt;

	public Color activeTabColor;

	public Color disableTabColor;

	public Button weaponTabButton;

	public Button shieldTabButton;

	[Header("Forge")]
	public Image forgeTabImg;

	public Text forgeTabTxt;

	public EquipmentSelectorSmith equipmentSmith;

	public EquipmentSelectorEquipmentForge equipmentForge;

	[Header("Other")]
	public RectTransform scrollRectTransform;

	public Button backButton;

	[HideInInspector]
	public bool destroyMode;

	public Color spriteTabOk = Color.white;

	public Color spriteTabNok = Color.white;

	public Color disableForgeTabColor = new Color(0.682f, 0.682f, 0.682f);

	/// <summary>
	/// Set in InitHolder and cleared in OnDestroy. Every static Request/Set method checks it first
	/// and does nothing (or returns false) while it is null.
	/// </summary>
	private static EquipmentSelectorManager instance = null;

	/// <summary>
	/// Raised with EquipmentRecycle (count of items removed) or EquipmentForge (count 1). It is
	/// checked for null before each raise, so having no subscriber is allowed.
	/// </summary>
	public event Action<GoogleEvents.GoogleEventType,int> checkGoogleEvent;

	public override void InitHolder(MenusNavigator navigator)
	{
		base.InitHolder(navigator);
		EquipmentSelectorManager.instance = this;
	}

	protected override void OnEnter()
	{
		RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.ForgeScrap);
		this.Init();
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnExit()
	{
		this.Deinit();
		RessourcesMgr.SelectResource(RessourcesDisplay.RessourceType.BattlePoint);
		// Disposes the weapon and shield catalogs on leaving the menu. OnDestroy does the same.
		GameManager.instance.weapons.Dispose();
		GameManager.instance.shields.Dispose();
	}

	private void Init()
	{
		// Rebuilds the sorting dropdown on every entry, so its options do not pile up across
		// visits.
		this.dropDownSorting.ClearOptions();
		List<string> list = new List<string>();
		list.Add(TranslationManager.GetTranslationStatic("Rarity", "Common", null));
		list.Add(TranslationManager.GetTranslationStatic("Power", "Common", null));
		this.dropDownSorting.AddOptions(list);
		this.SetDestroyMode(false);
		this.spiritEquipmentDisplayer.Init(this);
		// Adds these handlers on each Init. Deinit does not remove them.
		this.spiritEquipmentDisplayer.Switched += new Action(this.OnSpiritEquipmentDisplayerOpened);
		this.spiritEquipmentDisplayer.Closed += new Action(this.OnSpiritEquipmentDisplayerClosed);
		this.equipmentDisplayer.Init(this);
		this.equipmentDisplayer.Switched += new Action(this.OnEquipmentDisplayerOpened);
		this.equipmentForge.Init(this);
		this.equipmentSmith.Init(this);
		// Spirits are rebuilt before equipment because InitEquipmentList and RecalcultateSpace
		// read spiritList to skip equipped items and count equipped slots.
		this.ClearSpirits();
		this.InitSpiritList();
		this.ClearEquipments();
		this.InitEquipmentList();
		// Opens on the weapon tab, with a refresh so the filters and the free-space label match
		// the new lists.
		this.OnWeaponClick(true);
	}

	private void Deinit()
	{
		// Stops any pending equip selection and leaves destroy mode before the rows are destroyed,
		// so no stale callback or pending list outlives them.
		this.CancelEquipSpirit();
		this.SetDestroyMode(false);
		this.equipmentDisplayer.Close();
		this.spiritEquipmentDisplayer.Close();
		this.ClearSpirits();
		this.ClearEquipments();
	}

	/// <summary>
	/// Creates one row per user spirit. A row whose skin id is not found is destroyed. Only rows
	/// whose affinity type resolves are parented, wired to the displayer and added to spiritList.
	/// </summary>
	private void InitSpiritList()
	{
		for (int i = 0; i < GameManager.instance.userSpirits.list.Count; i++)
		{
			EquipmentSelectorSpiritListItem component = UnityEngine.Object.Instantiate<GameObject>(this.spiritListItemPrefab).GetComponent<EquipmentSelectorSpiritListItem>();
			component.userSpirit = GameManager.instance.userSpirits.list[i];
			component.spiritSkin = GameManager.instance.spirits.GetFromId(component.userSpirit.spiritId);
			if (component.spiritSkin == null)
			{
				UnityEngine.Object.Destroy(component.gameObject);
			}
			else
			{
				component.name = component.spiritSkin.Name;
				JinRaiType fromId = GameManager.instance.JinraiTypes.GetFromId(component.spiritSkin.jinraiAffinity);
				// The affinity category picks the row background. A category other than Attack,
				// Defense or Magic keeps the prefab's background.
				if (fromId != null)
				{
					if (fromId.category == JinRaiCategory.Attack)
					{
						component.spiritBackground.sprite = this.attackListBackground;
					}
					else if (fromId.category == JinRaiCategory.Defense)
					{
						component.spiritBackground.sprite = this.defenseListBackground;
					}
					else if (fromId.category == JinRaiCategory.Magic)
					{
						component.spiritBackground.sprite = this.magicListBackground;
					}
					component.transform.SetParent(this.spiritListVertical);
					// Resets the scale after SetParent, since reparenting under a scaled UI canvas
					// can change the local scale.
					component.transform.localScale = Vector3.one;
					component.equipmentManager = this;
					component.SetupEquipments(this.spiritEquipmentDisplayer);
					component.RefreshItem();
					this.spiritList.Add(component);
				}
			}
		}
	}

	public void RefreshSpiritList()
	{
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			this.spiritList[i].RefreshItem();
		}
	}

	private void ClearSpirits()
	{
		int count = this.spiritList.Count;
		for (int i = 0; i < count; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.spiritList[i].gameObject);
		}
		this.spiritList.Clear();
	}

	/// <summary>
	/// Keeps the two detail panels in sync. When the spirit's equipment panel opens while the
	/// inventory panel is visible, the inventory item is shown again with the spirit's item passed
	/// alongside it.
	/// </summary>
	private void OnSpiritEquipmentDisplayerOpened()
	{
		if (this.equipmentDisplayer.gameObject.activeInHierarchy)
		{
			this.equipmentDisplayer.DisplayEquipment(this.equipmentDisplayer.DisplayedEquipment, this.spiritEquipmentDisplayer.DisplayedEquipment);
		}
	}

	private void OnSpiritEquipmentDisplayerClosed()
	{
		if (this.equipmentDisplayer.gameObject.activeInHierarchy)
		{
			// With the spirit panel closed, the inventory item is shown again with nothing passed
			// for the second argument.
			this.equipmentDisplayer.DisplayEquipment(this.equipmentDisplayer.DisplayedEquipment, null);
		}
	}

	private void OnEquipmentDisplayerOpened()
	{
		if (this.spiritEquipmentDisplayer.gameObject.activeInHierarchy)
		{
			this.equipmentDisplayer.DisplayEquipment(this.equipmentDisplayer.DisplayedEquipment, this.spiritEquipmentDisplayer.DisplayedEquipment);
		}
	}

	/// <summary>
	/// Compares by id against each spirit's equipped hammer or shield for the item's type. It stops
	/// at the first match and returns false for any other type.
	/// </summary>
	private bool IsEquipmentEquiped(UserEquipment equipment)
	{
		bool result = false;
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			if ((equipment.type == EquipmentType.Weapon && this.spiritList[i].EquipedHammer.userEquipment.id == equipment.id) || (equipment.type == EquipmentType.Shield && this.spiritList[i].EquipedShield.userEquipment.id == equipment.id))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds weapon rows and then shield rows, skipping items that are equipped, forging or
	/// default. Placeholders for each type are created right after that type's rows, then
	/// everything is sorted and reindexed.
	/// </summary>
	private void InitEquipmentList()
	{
		for (int i = 0; i < GameManager.instance.userWeapons.list.Count; i++)
		{
			if (!this.IsEquipmentEquiped(GameManager.instance.userWeapons.list[i]) && !GameManager.instance.userWeapons.list[i].forging)
			{
				EquipmentSelectorEquipmentItem component = UnityEngine.Object.Instantiate<GameObject>(this.equipmentListItemPrefab).GetComponent<EquipmentSelectorEquipmentItem>();
				component.equipmentManager = this;
				component.equipmentDisplayer = this.equipmentDisplayer;
				component.userEquipment = GameManager.instance.userWeapons.list[i];
				// The default check runs after instantiation, so default items get a row that is
				// destroyed at once.
				if (component.userEquipment.isDefault)
				{
					UnityEngine.Object.Destroy(component.gameObject);
				}
				else
				{
					component.equipment = GameManager.instance.weapons.GetFromId(GameManager.instance.weapons.list, component.userEquipment.equipmentId);
					component.equipmentType = EquipmentType.Weapon;
					component.transform.SetParent(this.equipmentListVertical);
					component.transform.localScale = Vector3.one;
					component.name = component.equipment.Name;
					component.RefreshItem(true);
					this.equipmentList.Add(component);
				}
			}
		}
		// Passing true removes old weapon placeholders before new ones are added, so repeated
		// rebuilds do not duplicate them.
		this.RecalcultateSpace(EquipmentType.Weapon, true);
		for (int j = 0; j < GameManager.instance.userShields.list.Count; j++)
		{
			if (!this.IsEquipmentEquiped(GameManager.instance.userShields.list[j]) && !GameManager.instance.userShields.list[j].forging)
			{
				EquipmentSelectorEquipmentItem component2 = UnityEngine.Object.Instantiate<GameObject>(this.equipmentListItemPrefab).GetComponent<EquipmentSelectorEquipmentItem>();
				component2.equipmentManager = this;
				component2.equipmentDisplayer = this.equipmentDisplayer;
				component2.userEquipment = GameManager.instance.userShields.list[j];
				if (component2.userEquipment.isDefault)
				{
					UnityEngine.Object.Destroy(component2.gameObject);
				}
				else
				{
					component2.equipment = GameManager.instance.shields.GetFromId(GameManager.instance.shields.list, component2.userEquipment.equipmentId);
					component2.equipmentType = EquipmentType.Shield;
					component2.transform.SetParent(this.equipmentListVertical);
					component2.transform.localScale = Vector3.one;
					component2.name = component2.equipment.Name;
					component2.RefreshItem(true);
					this.equipmentList.Add(component2);
				}
			}
		}
		this.RecalcultateSpace(EquipmentType.Shield, true);
		// Only real items are reordered. Placeholders keep their creation order among the
		// siblings.
		this.OrderEquipments();
	}

	/// <summary>
	/// Both branches order by equipment type, then by main stat (attack for weapons, defense for
	/// shields) descending, then by rarity descending. The result replaces equipmentList, and
	/// sibling indexes are reapplied so the layout follows the list order.
	/// </summary>
	private void OrderEquipments()
	{
		switch (this._equipmentSorting)
		{
		case EquipmentSelectorManager.EquipmentSorting.Rarity:
			this.equipmentList = (from eL in this.equipmentList
			orderby eL.equipment.equipmentType,
			this.GetUserEquipmentMainStat(eL) descending,
			eL.userEquipment.rarity descending
			select eL).ToList<EquipmentSelectorEquipmentItem>();
			break;
		case EquipmentSelectorManager.EquipmentSorting.Power:
			this.equipmentList = (from eL in this.equipmentList
			orderby eL.equipment.equipmentType,
			this.GetUserEquipmentMainStat(eL) descending,
			eL.userEquipment.rarity descending
			select eL).ToList<EquipmentSelectorEquipmentItem>();
			break;
		}
		// SetSiblingIndex(i) places real items first. With 4 items and 3 placeholders, items take
		// indexes 0 to 3 and the placeholders follow.
		for (int i = 0; i < this.equipmentList.Count; i++)
		{
			this.equipmentList[i].transform.SetSiblingIndex(i);
		}
	}

	public void CloseEquipmentDisplayer()
	{
		this.spiritEquipmentDisplayer.Close();
		this.equipmentDisplayer.Close();
	}

	/// <summary>
	/// Coroutine. It closes both panels, waits 0.1 s, rebuilds the inventory, reselects the current
	/// tab so the filters apply again, and then runs the optional callback.
	/// </summary>
	public IEnumerator CloseEquipmentDisplayerAndUpdate(Action callback = null)
	{
		this.CloseEquipmentDisplayer();
		yield return new WaitForSeconds(0.1f);
		this.ResetInventory();
		// Any _sorting other than Weapon, including None, maps to the shield tab.
		EquipmentType type = (this._sorting == EquipmentSelectorManager.Sorting.Weapon) ? EquipmentType.Weapon : EquipmentType.Shield;
		EquipmentSelectorManager.RequestTab(type);
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	/// <summary>
	/// Refreshes the existing spirit rows without recreating them, then rebuilds all equipment and
	/// placeholder rows.
	/// </summary>
	public void ResetInventory()
	{
		this.RefreshSpiritList();
		this.ClearEquipments();
		this.InitEquipmentList();
	}

	/// <summary>
	/// Sort key for OrderEquipments. Attack modifier for weapons, defense modifier for shields, 0
	/// for any other type.
	/// </summary>
	private int GetUserEquipmentMainStat(EquipmentSelectorEquipmentItem equipment)
	{
		switch (equipment.equipmentType)
		{
		case EquipmentType.Weapon:
			return equipment.userEquipment.statModifier.atkModifier;
		case EquipmentType.Shield:
			return equipment.userEquipment.statModifier.defModifier;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Hides rows and placeholders that do not match the active tab, then updates the used/total
	/// label and the buy button for that tab. With _sorting None, every row is shown and the label
	/// is left unchanged.
	/// </summary>
	public void RefreshEquipmentList()
	{
		for (int i = 0; i < this.equipmentList.Count; i++)
		{
			this.equipmentList[i].RefreshItem(false);
			if (this._sorting == EquipmentSelectorManager.Sorting.Weapon && this.equipmentList[i].equipmentType != EquipmentType.Weapon)
			{
				this.equipmentList[i].gameObject.SetActive(false);
			}
			else if (this._sorting == EquipmentSelectorManager.Sorting.Shield && this.equipmentList[i].equipmentType != EquipmentType.Shield)
			{
				this.equipmentList[i].gameObject.SetActive(false);
			}
			else
			{
				this.equipmentList[i].gameObject.SetActive(true);
			}
		}
		for (int j = 0; j < this.emptyList.Count; j++)
		{
			if (this._sorting == EquipmentSelectorManager.Sorting.Weapon && this.emptyList[j].equipmentType != EquipmentType.Weapon)
			{
				this.emptyList[j].gameObject.SetActive(false);
			}
			else if (this._sorting == EquipmentSelectorManager.Sorting.Shield && this.emptyList[j].equipmentType != EquipmentType.Shield)
			{
				this.emptyList[j].gameObject.SetActive(false);
			}
			else
			{
				this.emptyList[j].gameObject.SetActive(true);
			}
		}
		if (this._sorting == EquipmentSelectorManager.Sorting.Weapon)
		{
			int count = this.emptyList.FindAll((EquipmentSelectorEmptyEquipment e) => e.equipmentType == EquipmentType.Weapon).Count;
			// Used count is capacity minus placeholders. With capacity 20 and 13 weapon
			// placeholders the label reads "7 / 20". It turns red when no placeholder is left.
			this.freeSpace.text = GameManager.instance.playerProfil.user.inventoryWeapons - count + " / " + GameManager.instance.playerProfil.user.inventoryWeapons;
			if (count == 0)
			{
				this.freeSpace.color = Color.red;
			}
			else
			{
				this.freeSpace.color = new Color(0.988f, 0.937f, 0.796f);
			}
			// The buy-space button is disabled only when capacity equals exactly 50.
			this.buySpaceBtn.interactable = !(GameManager.instance.playerProfil.user.inventoryWeapons == 50);
		}
		else if (this._sorting == EquipmentSelectorManager.Sorting.Shield)
		{
			int count2 = this.emptyList.FindAll((EquipmentSelectorEmptyEquipment e) => e.equipmentType == EquipmentType.Shield).Count;
			this.freeSpace.text = GameManager.instance.playerProfil.user.inventoryShields - count2 + " / " + GameManager.instance.playerProfil.user.inventoryShields;
			if (count2 == 0)
			{
				this.freeSpace.color = Color.red;
			}
			else
			{
				this.freeSpace.color = new Color(0.988f, 0.937f, 0.796f);
			}
			this.buySpaceBtn.interactable = !(GameManager.instance.playerProfil.user.inventoryShields == 50);
		}
	}

	/// <summary>
	/// Uses deferred Destroy, so the objects stay alive until the end of the frame while the lists
	/// are already empty.
	/// </summary>
	private void ClearEquipments()
	{
		int count = this.equipmentList.Count;
		for (int i = 0; i < count; i++)
		{
			UnityEngine.Object.Destroy(this.equipmentList[i].gameObject);
		}
		this.equipmentList.Clear();
		count = this.emptyList.Count;
		for (int j = 0; j < count; j++)
		{
			UnityEngine.Object.Destroy(this.emptyList[j].gameObject);
		}
		this.emptyList.Clear();
	}

	/// <summary>
	/// Plays the slot animation for the item's type on every spirit row, then stores the callback
	/// and the type until a spirit is picked or CancelEquipSpirit runs.
	/// </summary>
	public void EquipSpirit(EquipmentSelectorEquipmentItem equipmentItem, Action<EquipmentSelectorSpiritListItem> equipCallback)
	{
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			this.spiritList[i].AnimateSlot(equipmentItem.userEquipment.type);
		}
		this.tryEquipEquipmentCallback = equipCallback;
		this.tryEquipEquipmentType = equipmentItem.userEquipment.type;
	}

	public void CancelEquipSpirit()
	{
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			this.spiritList[i].CancelSelectionAnimation();
		}
		this.tryEquipEquipmentCallback = null;
		// Weapon is the reset value for the pending type when no equip is in progress.
		this.tryEquipEquipmentType = EquipmentType.Weapon;
	}

	public void OnWeaponClick(bool refresh)
	{
		// Tab switching is blocked during the "BlocTab" tutorial while its step is
		// "AccelerateTime".
		if (TutorialManager.TutorialQuestion("BlocTab") && TutorialManager.CurrentTutorial.CurrentStep() == "AccelerateTime")
		{
			return;
		}
		this._sorting = EquipmentSelectorManager.Sorting.Weapon;
		this.shieldTab.color = this.spriteTabNok;
		this.shieldTxt.color = this.disableTabColor;
		this.weaponTab.color = this.spriteTabOk;
		this.weaponTxt.color = this.activeTabColor;
		// Picking a tab greys the forge tab, hides the smith and shows the inventory tools again.
		this.forgeTabImg.color = this.disableForgeTabColor;
		this.forgeTabTxt.color = this.disableTabColor;
		this.equipmentSmith.gameObject.SetActive(false);
		this.SetToolsVisibility(true);
		// The refresh is optional here: Init passes true, and callers that rebuild the list
		// afterwards can skip it.
		if (refresh)
		{
			this.RefreshEquipmentList();
		}
	}

	public void OnShieldClick()
	{
		if (TutorialManager.TutorialQuestion("BlocTab") && TutorialManager.CurrentTutorial.CurrentStep() == "AccelerateTime")
		{
			return;
		}
		this._sorting = EquipmentSelectorManager.Sorting.Shield;
		this.shieldTab.color = this.spriteTabOk;
		this.shieldTxt.color = this.activeTabColor;
		this.weaponTab.color = this.spriteTabNok;
		this.weaponTxt.color = this.disableTabColor;
		this.forgeTabImg.color = this.disableForgeTabColor;
		this.forgeTabTxt.color = this.disableTabColor;
		this.equipmentSmith.gameObject.SetActive(false);
		this.SetToolsVisibility(true);
		this.RefreshEquipmentList();
	}

	/// <summary>
	/// Leaves destroy mode and closes both panels before showing the smith. _sorting is not
	/// changed, so returning later restores the last inventory tab.
	/// </summary>
	public void OnForgeClick()
	{
		this.SetDestroyMode(false);
		this.spiritEquipmentDisplayer.Close();
		this.equipmentDisplayer.Close();
		this.shieldTab.color = this.spriteTabNok;
		this.shieldTxt.color = this.disableTabColor;
		this.weaponTab.color = this.spriteTabNok;
		this.weaponTxt.color = this.disableTabColor;
		this.forgeTabImg.color = Color.white;
		this.forgeTabTxt.color = this.activeTabColor;
		this.equipmentSmith.RefreshSmith();
		this.SetToolsVisibility(false);
	}

	public void SetTabsVisibility(bool state)
	{
		this.weaponTabButton.gameObject.SetActive(state);
		this.shieldTabButton.gameObject.SetActive(state);
		this.forgeTabImg.gameObject.SetActive(state);
	}

	public void SetToolsVisibility(bool state)
	{
		this.toolsGO.SetActive(state);
	}

	/// <summary>
	/// Switches to the armory, finds the spirit's row by reference, and starts scrolling to it
	/// after 0.1 s. It then opens the requested tab and clicks the spirit's equipped item in that
	/// slot. If no row matches, only the tab changes, and the delayed scroll receives null.
	/// </summary>
	private void OpenAtSpirit(UserSpirit _Spirit, EquipmentType _EquipmentClicked = EquipmentType.Weapon)
	{
		this.Navigator.ChangeStateSync(MenuHolder.Menus.Armory, true);
		this.RefreshSpiritList();
		EquipmentSelectorSpiritListItem eSpirit = this.spiritList.Find((EquipmentSelectorSpiritListItem sL) => sL.userSpirit == _Spirit);
		base.StartCoroutine(this.SelectSpiritLate(eSpirit, 0.1f));
		if (_EquipmentClicked == EquipmentType.Weapon)
		{
			this.OnWeaponClick(true);
			if (eSpirit != null)
			{
				eSpirit.EquipedHammer.OnItemClick();
			}
		}
		else
		{
			this.OnShieldClick();
			if (eSpirit != null)
			{
				eSpirit.EquipedShield.OnItemClick();
			}
		}
	}

	/// <summary>
	/// Delays the scroll so it runs after the menu switch has had time to lay out the rows.
	/// </summary>
	private IEnumerator SelectSpiritLate(EquipmentSelectorSpiritListItem spiritItem, float time)
	{
		yield return new WaitForSeconds(time);
		this.SelectSpirit(spiritItem);
		yield break;
	}

	public void OpenAtEquipment(UserEquipment userEquipment)
	{
		if (this.Navigator.GetCurrentState() != MenuHolder.Menus.Armory)
		{
			this.Navigator.ChangeStateSync(MenuHolder.Menus.Armory, true);
		}
		this.RefreshSpiritList();
		// Matches an inventory row by name and by == on the stat modifier, not by id. If no row
		// matches, only the tab switches.
		EquipmentSelectorEquipmentItem fEquip = this.equipmentList.Find((EquipmentSelectorEquipmentItem eL) => eL.userEquipment.name == userEquipment.name && eL.userEquipment.statModifier == userEquipment.statModifier);
		if (userEquipment.type == EquipmentType.Weapon)
		{
			this.OnWeaponClick(true);
		}
		else
		{
			this.OnShieldClick();
		}
		if (fEquip != null)
		{
			fEquip.OnItemClick();
		}
	}

	/// <summary>
	/// Scrolls the list by setting the content's y position to the absolute y of the item row. The
	/// content's x position is kept.
	/// </summary>
	private void SelectSpirit(EquipmentSelectorSpiritListItem spiritItem)
	{
		RectTransform component = spiritItem.transform.parent.GetComponent<RectTransform>();
		RectTransform component2 = spiritItem.GetComponent<RectTransform>();
		component.anchoredPosition = new Vector2(component.anchoredPosition.x, Mathf.Abs(component2.anchoredPosition.y));
	}

	public void Close()
	{
		// Closing is refused while the "Forge" tutorial is active.
		if (TutorialManager.TutorialQuestion("Forge"))
		{
			return;
		}
		// An open forge panel is closed first. Only when it is closed does Close leave the menu.
		if (this.equipmentForge.gameObject.activeInHierarchy)
		{
			this.equipmentForge.Close();
		}
		else
		{
			// The previous state is read before the change, since ChangeToPreviousState moves away
			// from it. Coming back to the Tower reopens the saved spirit detail.
			MenuHolder.Menus previousState = this.Navigator.GetPreviousState();
			this.Navigator.ChangeToPreviousState();
			if (previousState == MenuHolder.Menus.Tower)
			{
				SpiritSelectorManager.RequestOpenDetailFromSave();
			}
		}
	}

	/// <summary>
	/// Removes a single item. It unequips it, asks the matching store to remove it with the
	/// caller's callback, raises the recycle event, destroys the row, and rebuilds that type's
	/// placeholders and the tab view.
	/// </summary>
	public void RemoveEquipment(EquipmentType type, EquipmentSelectorEquipmentItem equimentToRemove, Action<object, Exception, object> callback)
	{
		equimentToRemove.Unequip(null);
		if (type == EquipmentType.Weapon)
		{
			GameManager.instance.userWeapons.Remove(equimentToRemove.userEquipment, callback);
		}
		else if (type == EquipmentType.Shield)
		{
			GameManager.instance.userShields.Remove(equimentToRemove.userEquipment, callback);
		}
		if (this.checkGoogleEvent != null)
		{
			this.checkGoogleEvent(GoogleEvents.GoogleEventType.EquipmentRecycle, 1);
		}
		this.equipmentList.Remove(equimentToRemove);
		UnityEngine.Object.Destroy(equimentToRemove.gameObject);
		this.RefreshSpiritList();
		this.RecalcultateSpace(type, true);
		this.RefreshEquipmentList();
	}

	/// <summary>
	/// Skips null entries and entries of the other type, so DestroySelected can pass the same mixed
	/// array once per type. Matching items are removed from the store one by one, then sent
	/// together through RemoveSeveral with the callback.
	/// </summary>
	public void RemoveEquipments(EquipmentType equipmentType, EquipmentSelectorEquipmentItem[] equimentsToRemove, Action<object, Exception, object> callback, object userData)
	{
		UserEquipments userEquipments = (equipmentType != EquipmentType.Weapon) ? GameManager.instance.userShields : GameManager.instance.userWeapons;
		List<UserEquipment> list = new List<UserEquipment>();
		for (int i = 0; i < equimentsToRemove.Length; i++)
		{
			if (!(equimentsToRemove[i] == null))
			{
				if (equimentsToRemove[i].equipmentType == equipmentType)
				{
					equimentsToRemove[i].Unequip(null);
					userEquipments.Remove(equimentsToRemove[i].userEquipment, null);
					list.Add(equimentsToRemove[i].userEquipment);
					this.equipmentList.Remove(equimentsToRemove[i]);
					UnityEngine.Object.Destroy(equimentsToRemove[i].gameObject);
				}
			}
		}
		// With nothing to remove, the callback runs at once with no error, which OnDestroySelected
		// counts as a success.
		if (list.Count <= 0)
		{
			callback(null, null, null);
		}
		else
		{
			userEquipments.RemoveSeveral(list.ToArray(), callback);
		}
		this.RefreshSpiritList();
		this.RefreshEquipmentList();
		userEquipments = null;
		list = null;
	}

	/// <summary>
	/// Hands the item to the forge panel.
	/// </summary>
	public void ForgeEquipment(EquipmentSelectorEquipmentItem equipmentItem)
	{
		this.equipmentForge.ForgeEquipment(equipmentItem);
	}

	/// <summary>
	/// The static entry points let other menus drive this panel. Each returns false, or does
	/// nothing, when no instance is registered.
	/// </summary>
	public static bool RequestOpenPanelWithSpirit(UserSpirit spirit, EquipmentType equipmentClicked = EquipmentType.Weapon)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return false;
		}
		EquipmentSelectorManager.instance.OpenAtSpirit(spirit, equipmentClicked);
		return true;
	}

	public static bool RequestTab(EquipmentType equipmentClicked)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return false;
		}
		if (equipmentClicked == EquipmentType.Weapon)
		{
			EquipmentSelectorManager.instance.OnWeaponClick(true);
		}
		else
		{
			EquipmentSelectorManager.instance.OnShieldClick();
		}
		return true;
	}

	public static bool RequestEquipment(UserEquipment userEquipment)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return false;
		}
		EquipmentSelectorManager.instance.OpenAtEquipment(userEquipment);
		return true;
	}

	public static bool RequestClose()
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return false;
		}
		EquipmentSelectorManager.instance.Close();
		return true;
	}

	public static void SetInteractableTabs(bool interactable)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return;
		}
		EquipmentSelectorManager.instance.weaponTabButton.interactable = interactable;
		EquipmentSelectorManager.instance.shieldTabButton.interactable = interactable;
	}

	public static void SetInteractableBackButton(bool interactable)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return;
		}
		EquipmentSelectorManager.instance.backButton.interactable = interactable;
	}

	public static void RequestRefreshEquipmentList()
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return;
		}
		EquipmentSelectorManager.instance.RefreshEquipmentList();
	}

	public static void RequestRecalculateSpace(EquipmentType equipmentType, bool destroy = false)
	{
		if (EquipmentSelectorManager.instance == null)
		{
			return;
		}
		EquipmentSelectorManager.instance.RecalcultateSpace(equipmentType, destroy);
	}

	/// <summary>
	/// Clears the static instance so the Request methods stop reaching a destroyed object, drops
	/// references held by the lists, and disposes the equipment catalogs.
	/// </summary>
	private void OnDestroy()
	{
		EquipmentSelectorManager.instance = null;
		this.magicListBackground = null;
		this.defenseListBackground = null;
		this.attackListBackground = null;
		this.bonusArrow = null;
		this.malusArrow = null;
		this.spiritListItemPrefab = null;
		this.equipmentListItemPrefab = null;
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			this.spiritList[i] = null;
		}
		this.spiritList.Clear();
		this.spiritList = null;
		for (int j = 0; j < this.equipmentList.Count; j++)
		{
			this.equipmentList[j] = null;
		}
		this.equipmentList.Clear();
		this.equipmentList = null;
		for (int k = 0; k < this.emptyList.Count; k++)
		{
			this.emptyList[k] = null;
		}
		this.emptyList.Clear();
		this.emptyList = null;
		GameManager.instance.weapons.Dispose();
		GameManager.instance.shields.Dispose();
	}

	/// <summary>
	/// Creates placeholder rows for unused capacity of one type. With destroy set, that type's
	/// existing placeholders are removed first. The other type's placeholders are left alone.
	/// </summary>
	public void RecalcultateSpace(EquipmentType equipmentType, bool destroy = false)
	{
		if (destroy)
		{
			for (int i = 0; i < this.emptyList.Count; i++)
			{
				if (equipmentType == this.emptyList[i].equipmentType)
				{
					UnityEngine.Object.Destroy(this.emptyList[i].gameObject);
					this.emptyList.RemoveAt(i);
					// Steps the index back after RemoveAt, so the element that shifted into slot i
					// is checked too.
					i--;
				}
			}
		}
		UserNetwork user = GameManager.instance.playerProfil.user;
		int num = (equipmentType != EquipmentType.Weapon) ? user.inventoryShields : user.inventoryWeapons;
		int num2 = 0;
		if (equipmentType == EquipmentType.Weapon)
		{
			// Counted items are the store's count minus one, minus the non-default items equipped
			// on spirits, minus items being forged. Example: 12 weapons, 3 equipped, 1 forging
			// gives 12-1-3-1 = 7.
			num2 = GameManager.instance.userWeapons.list.Count - 1 - this.GetEquipedHammerCount() - GameManager.instance.userWeapons.GetEquipmentForgingCount();
		}
		else
		{
			num2 = GameManager.instance.userShields.list.Count - 1 - this.GetEquipedShieldCount() - GameManager.instance.userShields.GetEquipmentForgingCount();
		}
		string name = (equipmentType != EquipmentType.Weapon) ? "EmptyShield" : "EmptyWeapon";
		// Placeholders are capacity minus the counted items. With capacity 20 and 7 counted that
		// makes 13. When the count exceeds capacity, the following check makes it 0 instead of the
		// absolute difference.
		int num3 = Mathf.Abs(num - num2);
		user = null;
		if (num2 > num)
		{
			num3 = 0;
		}
		for (int j = 0; j < num3; j++)
		{
			EquipmentSelectorEmptyEquipment component = UnityEngine.Object.Instantiate<GameObject>(this.equipmentListEmptyPrefab).GetComponent<EquipmentSelectorEmptyEquipment>();
			component.transform.SetParent(this.equipmentListVertical);
			component.transform.localScale = Vector3.one;
			component.name = name;
			component.equipmentType = equipmentType;
			this.emptyList.Add(component);
			component = null;
		}
	}

	/// <summary>
	/// Counts spirits whose equipped hammer is not a default item. It is used to leave equipped
	/// weapons out of the space calculation.
	/// </summary>
	private int GetEquipedHammerCount()
	{
		int num = 0;
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			if (!this.spiritList[i].EquipedHammer.userEquipment.isDefault)
			{
				num++;
			}
		}
		return num;
	}

	private int GetEquipedShieldCount()
	{
		int num = 0;
		for (int i = 0; i < this.spiritList.Count; i++)
		{
			if (!this.spiritList[i].EquipedShield.userEquipment.isDefault)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Applies the item-level selection block or release to every inventory row.
	/// </summary>
	public void BlockSelection()
	{
		for (int i = 0; i < this.equipmentList.Count; i++)
		{
			this.equipmentList[i].BlockSelection();
		}
	}

	public void ReleaseSelection()
	{
		for (int i = 0; i < this.equipmentList.Count; i++)
		{
			this.equipmentList[i].ReleaseSelection();
		}
	}

	/// <summary>
	/// Toggle used by the UI. It does nothing while any tutorial is present.
	/// </summary>
	public void SetDestroyMode()
	{
		if (TutorialManager.IsPresent)
		{
			return;
		}
		this.SetDestroyMode(!this.destroyMode);
	}

	/// <summary>
	/// Every mode change closes both panels, clears pending selections, updates every row and
	/// resets the scrap label to "x0". Only turning the mode off shows the cancel displayer.
	/// </summary>
	public void SetDestroyMode(bool mode)
	{
		this.CloseEquipmentDisplayer();
		this._equipmentToDestroy.Clear();
		this.destroyMode = mode;
		for (int i = 0; i < this.equipmentList.Count; i++)
		{
			this.equipmentList[i].SetDestroyMode(this.destroyMode);
		}
		this.scrapCount.text = "x" + 0;
		if (!mode)
		{
			this.cancelDestroyDisplayer.Display();
		}
	}

	/// <summary>
	/// The scrap total is summed before RemoveEquipments destroys the rows. Example: items worth 4,
	/// 4 and 10 scrap give 18. It then issues one removal for weapons and one for shields, both
	/// reporting to OnDestroySelected.
	/// </summary>
	public void DestroySelected()
	{
		EquipmentSelectorEquipmentItem[] equipmentsToRemove = this._equipmentToDestroy.ToArray();
		this.destroyedSelectedCount = 0;
		this.destroyedScrapToGive = equipmentsToRemove.Sum((EquipmentSelectorEquipmentItem e) => e.GetCompoByRecycle());
		this.RemoveEquipments(EquipmentType.Weapon, equipmentsToRemove, new Action<object, Exception, object>(this.OnDestroySelected), null);
		this.RemoveEquipments(EquipmentType.Shield, equipmentsToRemove, new Action<object, Exception, object>(this.OnDestroySelected), null);
		if (this.checkGoogleEvent != null)
		{
			this.checkGoogleEvent(GoogleEvents.GoogleEventType.EquipmentRecycle, equipmentsToRemove.Length);
		}
		equipmentsToRemove = null;
	}

	/// <summary>
	/// A failed removal leaves destroy mode without granting scrap. The second successful callback
	/// grants the stored scrap, commits it to the profile, leaves destroy mode and rebuilds
	/// placeholders for both types.
	/// </summary>
	public void OnDestroySelected(object obj, Exception error, object userState)
	{
		if (error != null)
		{
			this.SetDestroyMode(false);
		}
		else
		{
			this.destroyedSelectedCount++;
			if (this.destroyedSelectedCount >= 2)
			{
				this.destroyedSelectedCount = 0;
				RessourcesMgr.instance.forgeScrap.Provision(this.destroyedScrapToGive);
				GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.ForgeScrap }, true }, null, null, true);
				this.destroyedScrapToGive = 0;
				this.SetDestroyMode(false);
				this.RecalcultateSpace(EquipmentType.Weapon, true);
				this.RecalcultateSpace(EquipmentType.Shield, true);
				this.RefreshEquipmentList();
			}
		}
	}

	/// <summary>
	/// Rebuilds placeholders for both types, then reapplies the tab filters and the label.
	/// </summary>
	public void RefreshEquipmentInventory()
	{
		this.RecalcultateSpace(EquipmentType.Weapon, true);
		this.RecalcultateSpace(EquipmentType.Shield, true);
		this.RefreshEquipmentList();
	}

	/// <summary>
	/// With the forge panel open, the item goes to the forge's recycle list. Otherwise it joins the
	/// pending list and the scrap label is recomputed from all pending items.
	/// </summary>
	public void SelectToDestroy(EquipmentSelectorEquipmentItem item)
	{
		if (this.equipmentForge.gameObject.activeInHierarchy)
		{
			this.equipmentForge.AddRecycleEquipment(item);
		}
		else
		{
			this._equipmentToDestroy.Add(item);
			int num = 0;
			for (int i = 0; i < this._equipmentToDestroy.Count; i++)
			{
				num += this._equipmentToDestroy[i].GetCompoByRecycle();
			}
			this.scrapCount.text = "x" + num;
		}
	}

	/// <summary>
	/// Mirrors SelectToDestroy. It removes the item from the forge or the pending list and
	/// recomputes the label from what remains.
	/// </summary>
	public void UnSelectToDestroy(EquipmentSelectorEquipmentItem item)
	{
		if (this.equipmentForge.gameObject.activeInHierarchy)
		{
			this.equipmentForge.RemoveRecycleEquipment(item);
		}
		else
		{
			this._equipmentToDestroy.Remove(item);
			int num = 0;
			for (int i = 0; i < this._equipmentToDestroy.Count; i++)
			{
				num += this._equipmentToDestroy[i].GetCompoByRecycle();
			}
			this.scrapCount.text = "x" + num;
		}
	}

	/// <summary>
	/// Shows the resource popup with a cost of 10 gems. The handler subscribed here runs when the
	/// exchange finishes.
	/// </summary>
	public void BuyInventorySpace()
	{
		PopUpUseRessources popUpUseRessources = PopUpManager.Instance.Show(PopUpManager.PopUpType.UseRessources, TranslationManager.GetTranslationStatic("MoreSpace", "Armory", null), TranslationManager.GetTranslationStatic("MoreSpaceTitlte", "Armory", null), string.Empty, null, null) as PopUpUseRessources;
		popUpUseRessources.SetMissingRessources(10, Currencies.Currency.Gems, true);
		popUpUseRessources.OnExchange += new PopUpUseRessources.ExchangeHandler(this.popup_OnExhange);
	}

	/// <summary>
	/// On success it adds 5 slots to the current tab's capacity locally and commits only that
	/// field. Nothing happens on failure or while _sorting is None.
	/// </summary>
	private void popup_OnExhange(bool success, int gemsCount, Currencies.Currency currency)
	{
		if (success)
		{
			if (this._sorting == EquipmentSelectorManager.Sorting.Weapon)
			{
				GameManager.instance.playerProfil.user.inventoryWeapons += 5;
				GameManager.instance.playerProfil.Commit(new object[]
				{
					new UpdateTag[] { UpdateTag.InventoryWeapons }
				}, new Action<object, Exception, object>(this.Callback), null, true);
			}
			else if (this._sorting == EquipmentSelectorManager.Sorting.Shield)
			{
				GameManager.instance.playerProfil.user.inventoryShields += 5;
				GameManager.instance.playerProfil.Commit(new object[]
				{
					new UpdateTag[] { UpdateTag.InventoryShields }
				}, new Action<object, Exception, object>(this.Callback), null, true);
			}
		}
	}

	/// <summary>
	/// Once the commit succeeds, placeholders for the current tab are rebuilt so the new slots
	/// appear. On error a network message is shown, and the capacity raised locally is not rolled
	/// back.
	/// </summary>
	private void Callback(object o, Exception error, object userState)
	{
		if (error == null)
		{
			EquipmentSelectorManager.RequestRecalculateSpace((this._sorting != EquipmentSelectorManager.Sorting.Weapon) ? EquipmentType.Shield : EquipmentType.Weapon, true);
			EquipmentSelectorManager.RequestRefreshEquipmentList();
		}
		else
		{
			PopUpManager.Instance.Show(PopUpManager.PopUpType.Information, TranslationManager.GetTranslationStatic("TryLaterMessage", "Errors", null), TranslationManager.GetTranslationStatic("NetworkErrorTitle", "Errors", null), string.Empty, null, null);
		}
	}

	public void OnForgeEvent()
	{
		if (this.checkGoogleEvent != null)
		{
			this.checkGoogleEvent(GoogleEvents.GoogleEventType.EquipmentForge, 1);
		}
	}

	/// <summary>
	/// Reports true for the two event types this class raises, recycle and forge.
	/// </summary>
	public bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType)
	{
		return eventType == GoogleEvents.GoogleEventType.EquipmentRecycle || eventType == GoogleEvents.GoogleEventType.EquipmentForge;
	}

	private enum EquipmentSorting
	{
		Rarity,
		Power,
		None
	}

	private enum Sorting
	{
		Weapon,
		Shield,
		None
	}
}
