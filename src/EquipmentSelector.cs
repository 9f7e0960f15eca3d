/*
 * Builds an armory screen. On start it shows the player's battle points and fills two grids: the
 * first with weapon cards and the second with shield cards, each followed by a more button. Every
 * card created is kept in equipmentList, which expanding, selling and cancelling later walk over.
 * DestroyMode works as a toggle: its first call enters Destroy mode, and a second call sells every
 * checked card, credits the total, recycles the cards and saves the profile and the affected
 * inventories, with SaveCallBack hiding the saving indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EquipmentSelector : ItemSelector {

	/// <summary>
	/// Set in Awake to the instance that woke last, so other components can reach the selector
	/// without holding a reference.
	/// </summary>
	public static EquipmentSelector instance;
	public Color[] rarityColor;
	public AnimTextValueChange goldText;
	public GameObject EquipmentItemPref;
	/// <summary>
	/// Display adds cards here and no shown code removes them, so recycled cards stay in the list.
	/// </summary>
	public List<EquipmentItem> equipmentList = new List<EquipmentItem>();
	public GridSizeAdaptor scrollableZone;

	void Awake()
	{
		// Assigned in Awake so it is already set when other scene objects run their Start.
		EquipmentSelector.instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Starts the animated counter at the current battle points; later sales and forges move it
		// with Add and Remove.
		goldText.Change(GameManager.instance.playerProfil.user.battlePoint);

		// Grid order matters: itemGrid[0] receives weapons and itemGrid[1] shields.
		Display(EquipmentType.Weapon, GameManager.instance.userWeapons.list.ToArray(), itemGrid[0].GetComponent<GridSizeAdaptor>());
        Display(EquipmentType.Shield, GameManager.instance.userShields.list.ToArray(), itemGrid[1].GetComponent<GridSizeAdaptor>());
    }

	public Color[] rarityColors;
	public GameObject moreBtnPref;

	public void Display(EquipmentType equipmentType, UserEquipment[] userEquipments, GridSizeAdaptor gridSizeAdaptor)
	{
		// Each user equipment gets one card. The card's catalog definition is looked up by
		// equipmentId in the matching catalog, and its linked spirit by the user equipment's own
		// id. Types other than Weapon and Shield create no card, but the more button is still
		// added.
		for(int i = 0; i < userEquipments.Length; i++)
		{
			switch(equipmentType)
			{
			case EquipmentType.Weapon:
				GameObject equipmentItem = GameObject.Instantiate(EquipmentItemPref) as GameObject;
				equipmentItem.transform.SetParent(gridSizeAdaptor.transform);
				equipmentItem.transform.localScale = Vector3.one;
				EquipmentItem equipmentItemScript = equipmentItem.GetComponent<EquipmentItem>();
				equipmentItemScript.Display(userEquipments[i], 
                                GameManager.instance.weapons.GetFromId<Equipment>(GameManager.instance.weapons.list, userEquipments[i].equipmentId), 
                                gridSizeAdaptor, 
                                GameManager.instance.userSpirits.GetFromEquipmentId(EquipmentType.Weapon, userEquipments[i].id), false);
				equipmentList.Add(equipmentItemScript);
			break;
			case EquipmentType.Shield:
				equipmentItem = GameObject.Instantiate(EquipmentItemPref) as GameObject;
				equipmentItem.transform.SetParent(gridSizeAdaptor.transform);
				equipmentItem.transform.localScale = Vector3.one;
				equipmentItemScript = equipmentItem.GetComponent<EquipmentItem>();
				equipmentItemScript.Display(userEquipments[i], 
                                GameManager.instance.shields.GetFromId<Equipment>(GameManager.instance.shields.list, userEquipments[i].equipmentId), 
                                gridSizeAdaptor, 
                                GameManager.instance.userSpirits.GetFromEquipmentId(EquipmentType.Shield, userEquipments[i].id), false);
				equipmentList.Add(equipmentItemScript);
			break;
			}
		}

		// more button

		GameObject moreBtn = GameObject.Instantiate(moreBtnPref) as GameObject;
		// Passing false keeps the button's local layout under the grid, while the cards above are
		// parented with the default and only have their scale reset.
		moreBtn.transform.SetParent(gridSizeAdaptor.transform, false);
		moreBtn.transform.localScale = Vector3.one;

		// Clearing isSizeSet lets the grid adaptor measure again now that cards and the button
		// were added.
		gridSizeAdaptor.isSizeSet = false;
		this.gameObject.SetActive(true);
		scroll.value = 1;
	}


	public void UnExpandOther(EquipmentItem item)
	{
		// Calls Expand(false, item) on every card, including the one passed, so each card decides
		// from item whether to collapse.
		equipmentList.ForEach(i => i.Expand(false, item));
	}

	public override void DestroyMode()
	{
		// Acts as a two-step button. In any mode other than Destroy it only switches to Destroy so
		// cards can be checked. In Destroy it sells the checked ones.
		switch(mode)
		{
		case Mode.Destroy:
			// A card counts as checked when its checkedImg is enabled; CancelSelling clears the
			// same flag.
			List<EquipmentItem> items = equipmentList.FindAll(s=>s.checkedImg.enabled);
            int price = 0;
            foreach(var item in items)
            {
                // The price sums the catalog price of every checked card; for example, two cards
                // priced 50 and 30 give 80 battle points.
                price += item.equipment.price;
                switch(item.equipment.equipmentType)
                {
                case EquipmentType.Weapon:
                    GameManager.instance.userWeapons.Remove(item.userEquipment);
                    if(item.spirit != null)
                    {
                        // A spirit wearing the sold item is switched to the catalog's default
                        // weapon id, so it no longer refers to the removed item.
                        item.spirit.WeaponId = GameManager.instance.weapons.GetDefault<Equipment>(GameManager.instance.weapons.list).id;
                    }
                break;
                case EquipmentType.Shield:
                    GameManager.instance.userShields.Remove(item.userEquipment);
                    if(item.spirit != null)
                    {
                        item.spirit.ShieldId = GameManager.instance.shields.GetDefault<Equipment>(GameManager.instance.shields.list).id;
                    }
                break;
                }
            }

            // A zero total, which includes having no checked cards, changes nothing, and the mode
            // then stays Destroy.
            if(price > 0)
            {
                // These are computed before recycling, so only the inventories that lost items are
                // saved below.
                bool hasWeapon = items.Exists(s=>s.equipment.equipmentType == EquipmentType.Weapon);
                bool hasShield = items.Exists(s=>s.equipment.equipmentType == EquipmentType.Shield);

                GameManager.instance.playerProfil.user.battlePoint += price;
                goldText.GetComponent<AnimTextValueChange>().Add(price);

                items.ForEach(s=>s.Recycle());
                scroll.value = 1;
                mode = Mode.Detail;
                goldSell.text = "0";

                // Saving indicator; SaveCallBack hides it, and only the inventory saves pass that
                // callback.
                loadSave.SetActive(true);

                SaveManager.instance.Save(GameManager.instance.playerProfil);
                if(hasWeapon)
                {
                    SaveManager.instance.Save(GameManager.instance.userWeapons, false, SaveCallBack);
                }
                if(hasShield)
                {
                    SaveManager.instance.Save(GameManager.instance.userShields, false, SaveCallBack);
                }

                // Resizing runs 0.25 s later through Invoke by method name, so renaming ResizeZone
                // silently breaks this call.
                Invoke("ResizeZone", 0.25f);
            }
		break;
		default:
			mode = Mode.Destroy;
		break;
		}
	}

	public void CancelSelling()
	{
		// Leaves selling without changing the inventory: every check mark is cleared so the next
		// Destroy pass starts empty.
		mode = Mode.Detail;
		equipmentList.ForEach(e=>e.checkedImg.enabled = false);
	}

	/// <summary>
	/// On failure the counter and battle points are left unchanged; on success both drop by
	/// sellingPrice, keeping them in step.
	/// </summary>
	public void ForgeCallBack(bool success, int sellingPrice)
	{
		if(success)
		{
			goldText.Remove(sellingPrice);
			GameManager.instance.playerProfil.user.battlePoint -= sellingPrice;
		}
		else
		{
			Debug.Log("Need more Gold call Shop");
		}
	}

	public void SaveCallBack(SaveManager.SaveStatus status, string message, object obj)
	{
		switch(status)
		{
		case SaveManager.SaveStatus.Success:
            Debug.Log("SAVE :" + message);
		break;
		case SaveManager.SaveStatus.Failed:
			Debug.Log("SAVE ERROR :" + message);
		break;
		}

		// Runs for both outcomes, so the indicator closes even after a failed save; when both
		// inventories are saved, the first callback to return hides it.
		loadSave.SetActive(false);
	}

	public void ResizeZone()
	{
		// SetVerticalSize is a coroutine, so it must run through StartCoroutine on this active
		// object.
		StartCoroutine(scrollableZone.SetVerticalSize());
	}

	public Text goldSell;
	public GameObject loadSave;
}
