/*
 * Popup for a piece of equipment that offers two actions from a choices panel: unlink it from its
 * spirit for a gem cost, or recycle it into components. A small state machine swaps the panels:
 * ChangeState runs the old state's exit step, then the new state's enter step, each toggling one
 * panel. Unlink fetches the player profile, spends gems through Exchange, commits, and on success
 * unlinks the item. Recycle asks for confirmation first when the item is equipped, then fragments
 * it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupEquipmentManage : PopUpSell
{

	#region Private variables

	/// <summary>
	/// Gem cost of unlinking, read from the user equipment in Display.
	/// </summary>
	private int _cost;

	/// <summary>
	/// True when the item is held by a spirit; recycling it then requires a yes/no confirmation.
	/// </summary>
	private bool _isEquiped;

	#region State machine vars

	/// <summary>
	/// Values 0 to 2 each match one panel; None has no case in UpdateStateMachine, so entering or
	/// leaving it changes nothing.
	/// </summary>
	enum States
	{
		Choices = 0,
		Unlink = 1,
		Recyle = 2,

		None = 3
	};

	/// <summary>
	/// OnUpdate has no branch in UpdateStateMachine.
	/// </summary>
	enum Step
	{
		OnEnter = 0,
		OnUpdate = 1,
		OnExit = 2,

		None = 3
	};

	/// <summary>
	/// Starts at the default value, Choices, so Start shows the choices panel.
	/// </summary>
	States currentState;

	#endregion

	#endregion

	#region Public variables

	public Button unlinkButton;
	public GameObject choicesParent;
	public GameObject UnlinkParent;
	public GameObject recycleParent;
	public Text valueUnlink;
	public Text valueRecycle;


	#endregion

	#region MonoBehaviour

	void Start()
	{
		UpdateStateMachine(currentState, Step.OnEnter);
		// The other two panels are hidden at start.
		UnlinkParent.SetActive(false);
		recycleParent.SetActive(false);
	}

	#endregion

	#region Private functions

	public override void Display(EquipmentSelectorEquipmentItem equipmentItem)
	{
		base.Display(equipmentItem);
        _isEquiped = equipmentItem.spiritItem != null;
		isEquipment = false;

		_cost = equipmentItem.userEquipment.unlinkCost;
		SetSellingPrice(_cost);
		valueUnlink.text = "" + _cost;
		// Unlink is greyed out when the equipment has no linked spirit (a negative id) or its
		// definition has a spiritId above zero.
		if (equipmentItem.userEquipment.LinkedSpiritId < 0 || equipmentItem.equipment.spiritId > 0)
		{
			unlinkButton.interactable = false;
			unlinkButton.GetComponent<Image>().color = Color.grey;
		}

		valueRecycle.text = "x" + equipmentItem.GetCompoByRecycle();

		this.transform.SetAsFirstSibling();
	}

	void ChangeState(States _NewState)
	{
		UpdateStateMachine(currentState, Step.OnExit);
		currentState = _NewState;
		UpdateStateMachine(currentState, Step.OnEnter);
	}

	void UpdateStateMachine(States _State, Step _Step)
	{
		switch (_State)
		{
			case States.Choices:
				if (_Step == Step.OnEnter)
				{
					choicesParent.SetActive(true);
				}
				else if (_Step == Step.OnExit)
				{
					choicesParent.SetActive(false);
				}
				break;
			case States.Unlink:
				if (_Step == Step.OnEnter)
				{
					// Entering Unlink makes the unlink button interactable again, even if Display
					// disabled it.
					unlinkButton.interactable = true;
					UnlinkParent.SetActive(true);
				}
				else if (_Step == Step.OnExit)
				{
					UnlinkParent.SetActive(false);
				}
				break;
			case States.Recyle:
				if (_Step == Step.OnEnter)
				{
					recycleParent.SetActive(true);
				}
				else if (_Step == Step.OnExit)
				{
					recycleParent.SetActive(false);
				}
				break;
		}
	}


	#endregion

	#region Public functions

	public void OnLinkClick()
	{
		ChangeState(States.Unlink);
	}

	public void OnRecycleClick()
	{
		ChangeState(States.Recyle);
	}

	public void OnConfirmLinkClick()
	{
		if (GameManager.instance == null)
		{
			Debug.LogError("PopUpSpiritPurchase::OnConfirmClick : GameManager is null. Operation aborted.");
			return;
		}
		// Disabled so a second confirm cannot start another profile request while this one is
		// pending.
		unlinkButton.interactable = false;

		GameManager.instance.playerProfil.UpdateSO(null, OnPlayerProfilUpdated);
	}

	public void OnConfirmRecycleClick()
	{
		if (_isEquiped)
		{

			PopUpYesNo confirm = PopUpManager.Instance.Show(PopUpManager.PopUpType.YesNo, TranslationManager.GetTranslationStatic("AlreadyEquipedMessage", "Armory"), TranslationManager.GetTranslationStatic("AlreadyEquipedTitle", "Armory")) as PopUpYesNo;

			// Fragmenting waits for the yes/no answer; FragmentItem ignores a No.
			confirm.OnClickedHandler += FragmentItem;
		}
		else
		{
			FragmentItem(true);
		}
	}
	
	private void FragmentItem(bool isYes, object userState = null)
	{
		if (isYes)
		{
			// OnEquipmentRemoved runs when fragmenting completes.
			equipmentDescription.item.FragmentItem(OnEquipmentRemoved);
		}
	}
	
	private void OnEquipmentRemoved(object obj, System.Exception ex, object userState)
	{
		if (ex == null)
		{
			equipmentDescription.item.OnFragmentSucess();
			Destroy(this.gameObject);
		}
		else
		{
			Debug.LogError("EquipmentSelectorEquipmentItem::OnEquipmentRemoved : Error happened, reason = " + ex.Message + "\n Stack : " + ex.StackTrace);
		}
	}

	/// <summary>
	/// With a fresh profile, spends the cost through Exchange and commits only gems when the
	/// balance covers it; otherwise it closes and navigates to the shop. Example: a cost of 30 with
	/// 25 gems goes to the shop. A failed refresh is only logged.
	/// </summary>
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
			equipmentDescription.item.Unlink(true);
			Destroy(this.gameObject);
		}
		else
		{
			// Exchange with the negated cost reverses the earlier spend, and the popup stays open.
			Exchange(true, -_cost);
			Debug.Log("PopUpSpiritPurchase::OnPlayerProfilSent : Failed to sent player profil to data base. Reason = " + ex.Message);
		}
	}

	#endregion
}
