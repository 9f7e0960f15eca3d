/*
 * Popup confirming an unequip. When _isLink is set, confirming costs gems: it refreshes the player
 * profile, unlinks the item, spends the cost through Exchange and commits the gem change, then
 * advances the tutorial on success. Otherwise it calls Exchange with a cost of 0 and closes at
 * once. Confirm is disabled up front when gems are short, and close is disabled while the tutorial
 * asks for it.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupUnequip : PopUpSell {

	public Text valueUnlink;
	public Button confirmButton;
    public Button closeButton;
	private int _cost;

	/// <summary>
	/// Read in both Display and OnValidClick; it must be set before Display for the cost text and
	/// the gem check to apply.
	/// </summary>
	public bool _isLink;

	public override void Display(EquipmentSelectorEquipmentItem equipmentItem)
	{
		base.Display(equipmentItem);
		isEquipment = false;
	
		_cost = equipmentItem.userEquipment.unlinkCost;
        SetSellingPrice(_cost);

		if (_isLink)
		{
			valueUnlink.text = "" + _cost;

			// Example: a cost of 20 with 15 gems disables confirm.
			if (GameManager.instance.playerProfil.user.gems < _cost)
				confirmButton.interactable = false;
		}

        this.transform.SetAsFirstSibling();

        // Close is disabled when TutorialQuestion returns true for this key.
        if (TutorialManager.TutorialQuestion("EquipPopUpDisableClose"))
        {
            closeButton.interactable = false;
        }

	}
	

	#region Public variables
	
	public void OnValidClick()
	{
		if (_isLink)
		{
			if (GameManager.instance == null)
			{
				Debug.LogError("PopUpSpiritPurchase::OnConfirmClick : GameManager is null. Operation aborted.");
				return;
			}
			GameManager.instance.playerProfil.UpdateSO(null, OnPlayerProfilUpdated);
		}
		else
		{
			Exchange(true,0);
			Destroy(gameObject);
		}
		
	}

	private void OnPlayerProfilUpdated(object playerProfil, System.Exception ex, object userState)
	{
		if (GameManager.instance == null)
		{
			Debug.LogError("PopUpSpiritPurchase::OnPlayerProfilUpdated : GameManager is null. Operation aborted.");
			return;
		}

		if (ex == null)
		{
			if (GameManager.instance.playerProfil.user.gems >= _cost)
			{
				// Unlinks before the commit; if the commit fails, OnPlayerProfilSent reverses the
				// gem spend through Exchange.
				equipmentDescription.item.Unlink(true);
				Exchange(true, _cost);
				GameManager.instance.playerProfil.Commit(new object[] { new UpdateTag[] { UpdateTag.Gems }, true }, OnPlayerProfilSent);
			}
			else
			{
				Destroy(this.gameObject);
				equipmentDescription.item.equipmentManager.Navigator.ChangeState(MenuHolder.Menus.Shop, true);
			}
			
		}
		else
		{
			Debug.Log("PopUpSpiritPurchase::OnPlayerProfilUpdated : Failed to update player profil from data base. Reason = " + ex.Message);
		}
	}
	
	private void OnPlayerProfilSent(object playerProfil, System.Exception ex, object userState)
	{
		if (GameManager.instance == null)
		{
			Debug.LogError("PopUpSpiritPurchase::OnPlayerProfilSent : GameManager is null. Operation aborted.");
			return;
		}
		
		if (ex == null)
		{
            TutorialManager.TutorialNextStep();

			Destroy(this.gameObject);
		}
		else
		{
			// The negative cost undoes the earlier Exchange, and the popup stays open.
			Exchange(true,-_cost);
			Debug.Log("PopUpSpiritPurchase::OnPlayerProfilSent : Failed to sent player profil to data base. Reason = " + ex.Message);
		}
	}
	
	#endregion
}
